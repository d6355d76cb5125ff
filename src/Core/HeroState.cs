namespace Stylemeter.Core;

/// <summary>
/// The hero as read once a frame. A struct, so the engine can read a default state before the
/// first read and whenever there is no hero.
/// </summary>
internal struct HeroState
{
    public bool OnGround;
    public bool OnWall;
    public float VelocityX;
    public float VelocityY;
    public int Health;
    public int MaxHealth;
    public int Silk;
    public int SilkMax;
    public int SkillCost;
    public bool Dead;
    public string Crest;
    public int HunterStage;
    public bool InRage;
    public bool InReaperMode;
    public bool BarbedBracelet;
}

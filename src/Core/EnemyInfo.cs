namespace Stylemeter.Core;

/// <summary>
/// What the meter knows about an enemy it has hit.
/// </summary>
internal sealed class EnemyInfo
{
    public int Id;
    public string Name;
    public int MaxHp;
    public bool IsBoss;
    public string BossKey;
    public bool Large;
    public bool Flying;
    public bool BlackThreaded;
    /// <summary>
    /// Filled from Species.Key, so null for an empty or "-" name.
    /// </summary>
    public string Species;
}

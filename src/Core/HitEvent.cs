/*
 * Carries one resolved hit as a value type: the enemy struck, the attack kind and tool, HP before
 * and after, and flags for the conditions that scoring can test. Copies made by assignment don't
 * share field changes, though Enemy still refers to one shared object.
 */
using UnityEngine;

namespace Stylemeter.Core;

/// <summary>
/// One damage hook observation, resolved against the enemy it struck.
/// </summary>
internal struct HitEvent
{
    public float Time;
    public EnemyInfo Enemy;
    public AttackKind Kind;
    public string Tool;
    public int SwingId;
    public int HpBefore;
    public int HpAfter;
    public bool Killed;
    public bool Crit;
    public bool Taunted;
    public Element Element;
    public bool Explosion;
    public DamageFlags Flags;
    public bool Zap;
    public bool HunterCombo;
    public bool RageHit;
    public bool FromBind;
    public float Distance;
    public bool PiercedGuard;
    public bool Flanked;
    public bool WallSlash;
    public bool DashFinisher;
    public float ChargeHeld;
    public bool DodgedThrough;
    public bool Backstab;
    public bool ReturnLeg;
    public bool AfterWallBounce;
    public bool WheelClimbed;
    public bool Shrapnel;
    public bool Stunned;
    public int SongId;
    public bool Lured;
    public bool Exposed;
    public bool Thief;

    /// <summary>
    /// HpBefore 30 and HpAfter 12 give 18.
    /// </summary>
    public int Damage => HpBefore - HpAfter;
}

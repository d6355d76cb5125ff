namespace Stylemeter.Core;

/// <summary>
/// What struck an enemy. Attacks.IsNeedle relies on the needle kinds, and only they, being
/// declared up to NeedleSpecial.
/// </summary>
internal enum AttackKind
{
    NeedleSide,
    NeedleUp,
    NeedleDown,
    NeedleDash,
    NeedleCharge,
    NeedleSpecial,
    Clawline,
    ClawlinePull,
    Skill,
    Tool,
    Other,
}

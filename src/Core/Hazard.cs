namespace Stylemeter.Core;

/// <summary>
/// What killed or hit an enemy when it wasn't the hero. Other comes first, so a DeathCause that
/// names no hazard is neutral rather than a real hazard.
/// </summary>
internal enum Hazard
{
    Other,
    Enemy,
    Spikes,
    Lava,
    Acid,
    Trap,
    Explosion,
}

namespace Stylemeter.Core;

/// <summary>How an enemy died: by the hero's hand, through an element, or in a hazard.</summary>
internal struct DeathCause
{
    public bool ByHornet;
    public Element Element;
    public Hazard Hazard;
}

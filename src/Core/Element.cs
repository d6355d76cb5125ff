namespace Stylemeter.Core;

/// <summary>The element a hit or a death carried.</summary>
internal enum Element
{
    None,
    Fire,
    Poison,
    Lightning,
}

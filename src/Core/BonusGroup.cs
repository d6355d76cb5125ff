namespace Stylemeter.Core;

/// <summary>
/// A bonus's section. The catalog sorts by this value, so the declaration order is the order of
/// the sections in the Options panel. None marks ungrouped bonuses, which the catalog leaves out.
/// </summary>
internal enum BonusGroup
{
    None,
    Needle,
    Air,
    Clashes,
    Silk,
    Crest,
    Tool,
    Support,
    Needolin,
    Health,
    World,
    Enemy,
    Boss,
    Combo,
    Streak,
}

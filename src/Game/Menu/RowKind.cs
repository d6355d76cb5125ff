namespace Stylemeter.Game.Menu;

/// <summary>What a row of the mod panel shows and does.</summary>
internal enum RowKind
{
    Multiplier,
    Section,
    WholeSection,
    Bonus,
}

namespace Stylemeter.Core;

/// <summary>
/// The numbers that shape a combo. Each rank holds Size points of fill and loses Drain of them a
/// second once the drain starts. Four needle hits and a KILL are about 70 points before wear, so
/// five plain kills reach ARTFUL; the top ranks need fresh threads and combo bonuses, and SILKSONG
/// drains 81 a second (full, about six seconds), so only steady scoring holds it.
/// </summary>
internal static class Tuning
{
    /// <summary>
    /// Names 0 to 6 begin with the HUD's tier letters (D, C, B, A, S, SS, SSS), which it cuts off
    /// the front; every letter must be in the HUD's font list.
    /// </summary>
    public static readonly RankDef[] Ranks =
    {
        new("DULL", 60f, 10f),
        new("CRAFTY", 90f, 13f),
        new("BARBED", 130f, 16f),
        new("ARTFUL", 180f, 20f),
        new("SHARP", 260f, 24f),
        new("SSEAMSTRESS", 360f, 28f),
        new("SSSILKSTORM", 480f, 32f),
        new("SILKSONG", 500f, 36f),
    };

    public const float DrainScale = 1f;
    /// <summary>Ranks 4 and up drain this much faster.</summary>
    public const float TopDrainScale = 1.5f;
    /// <summary>Rank 7 drains this much faster again, with no delay.</summary>
    public const float PeakDrainScale = 1.5f;
    /// <summary>Seconds after the last award before the drain starts.</summary>
    public const float DrainDelay = 2f;
    public const float BossMultiplier = 1.2f;
    /// <summary>A silent per-hit bonus pays this share of its points.</summary>
    public const float SilentScale = 1f;
    /// <summary>1 or more drops a whole rank; a fraction removes that share of the rank's span.</summary>
    public static readonly float HitPenalty = 1f;
    /// <summary>The spans two, three, four and five kills must fit in; the widest last.</summary>
    public static readonly float[] StreakWindows = { 2f, 4f, 6f, 8f };

    internal readonly record struct RankDef(string Name, float Size, float Drain);
}

/*
 * Looks up the boss-win bonus for a title key in one fixed table and falls back to Finale for null
 * or unlisted keys. It can also list each distinct win bonus once. Every entry is built through
 * Win, so all are flat-scaled Boss-group bonuses worth 500 points unless given another value. The
 * public constants name keys that appear in the table.
 */
using System.Collections.Generic;
using System.Linq;
using static Stylemeter.Core.Bonuses;

namespace Stylemeter.Core;

/// <summary>
/// Named boss wins, keyed by the boss's title key. Unknown or missing keys fall back to the
/// generic finale bonus.
/// </summary>
internal static class BossBonuses
{
    public const string Pinstress = "PINSTRESS";
    public const string Widow = "SPINNER";
    public const string FirstSinner = "FIRST_WEAVER";
    public const string VoidMossMother = "MOSSBONE_MOTHER_VOID";

    /// <summary>
    /// Null is tested before TryGetValue, which would throw on a null key.
    /// </summary>
    public static BonusDef WinFor(string titleKey) =>
        titleKey != null && ByTitle.TryGetValue(titleKey, out var d) ? d : Finale;

    /// <summary>
    /// A prefix test: "LACE_1" and "LACE_2" match, while "LOST_LACE" does not.
    /// </summary>
    public static bool IsLace(string titleKey) => titleKey != null && titleKey.StartsWith("LACE");

    /// <summary>
    /// Several keys share one name, such as the three dock guard keys or SETH and SETH_BC. Each Win
    /// call makes a separate object, so grouping by Name keeps one bonus per name and drops the
    /// duplicates.
    /// </summary>
    public static IEnumerable<BonusDef> All =>
        ByTitle.Values.GroupBy(b => b.Name).Select(g => g.First());

    /// <summary>
    /// Points default to 500; other awards pass their own value, from 300 up to 1000.
    /// </summary>
    private static BonusDef Win(string name, float points = 500f) =>
        new(name, points, Scaling.Flat, BonusGroup.Boss);

    /// <summary>
    /// Keys ending in _BC repeat the name and points of their base key, so they score as the same
    /// win.
    /// </summary>
    private static readonly Dictionary<string, BonusDef> ByTitle = new()
    {
        ["MOSSBONE_MOTHER"] = Win("ROLLING STONE"),
        ["MOSSBONE_MOTHER_2"] = Win("DOUBLE TROUBLE", 600f),
        ["BELLBEAST"] = Win("FOR WHOM THE BELL TOLLS"),
        ["LACE_1"] = Win("UNLACED"),
        ["LACE_2"] = Win("TOUCHÉ", 600f),
        ["SONG_GOLEM"] = Win("LAST VERSE"),
        ["GIANT_BONE_FLYER"] = Win("SWATTED"),
        ["SKULL_KING"] = Win("SKULLDUGGERY"),
        ["VAMPIRE_GNAT"] = Win("GROUNDED"),
        ["SPLINTER_QUEEN"] = Win("SPLINTER CELL"),
        ["SPINNER"] = Win("WIDOWMAKER"),
        ["DRILLERS"] = Win("SHELL GAME"),
        ["LAST_JUDGE"] = Win("OBJECTION!"),
        ["PHANTOM"] = Win("WHO YOU GONNA CALL?"),
        ["COGWORK_DANCERS"] = Win("LAST DANCE"),
        ["TROBBIO"] = Win("SHOW'S OVER"),
        ["SILK"] = Win("CUT THE CORD", 1000f),
        ["FIRST_WEAVER"] = Win("ABSOLVED"),
        ["CHEF"] = Win("KITCHEN NIGHTMARES"),
        ["WICKER_BUG"] = Win("LIGHTS OUT"),
        ["SWAMP_SHAMAN"] = Win("SWALLOWED PRIDE"),
        ["DOCK_GUARD_DUO"] = Win("BROTHERS IN ARMS"),
        ["DOCK_GUARD_SOLO"] = Win("BROTHERS IN ARMS"),
        ["DOCK_GUARD_THROWER"] = Win("BROTHERS IN ARMS"),
        ["WARD_BOSS"] = Win("LOOSE ENDS"),
        ["DRILLER_SOLO"] = Win("ANGER MANAGEMENT"),
        ["ZAPNEST_BOSS"] = Win("SHORT CIRCUIT"),
        ["BROODMOTHER"] = Win("EMPTY NEST"),
        ["SONG_KNIGHT"] = Win("CHANGING OF THE GUARD"),
        ["GARMOND"] = Win("GOOD SPORT", 300f),
        ["MAPPER"] = Win("MAPPED OUT", 300f),
        ["BIG_CENTIPEDE"] = Win("DINNER BELL"),
        ["WHITE_CLOVERSTAG"] = Win("OH DEER"),
        ["CLOVER_DANCERS"] = Win("LUCK OF THE DRAW"),
        ["SETH"] = Win("SHIELD BREAKER"),
        ["SETH_BC"] = Win("SHIELD BREAKER"),
        ["FLOWER_QUEEN"] = Win("UPROOTED"),
        ["HUNTER_QUEEN"] = Win("DIVA DOWN", 600f),
        ["HUNTER_QUEEN_BC"] = Win("DIVA DOWN", 600f),
        ["CORAL_KING"] = Win("DETHRONED", 600f),
        ["CORAL_KING_BC"] = Win("DETHRONED", 600f),
        ["PINSTRESS"] = Win("PINNED DOWN"),
        ["HUNTER_TRAPPER"] = Win("TRAPPER TRAPPED"),
        ["TORMENTED_TROBBIO"] = Win("ENCORE", 600f),
        ["BLUE_ASSISTANT"] = Win("SIDE EFFECTS"),
        ["GARMOND_BT"] = Win("LAID TO REST"),
        ["CROWFATHER"] = Win("NEVERMORE", 600f),
        ["GREY_CORAL_WARRIOR"] = Win("OVER THE EDGE"),
        ["LOST_LACE"] = Win("FINAL CUT", 1000f),
        ["ABYSS_MASS"] = Win("NO SAVIOUR"),
        ["MOSSBONE_MOTHER_VOID"] = Win("INTO THE VOID", 600f),
    };
}

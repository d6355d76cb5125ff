using System.Collections.Generic;

namespace Stylemeter.Core;

/// <summary>
/// EnemyInfo.Species keys: the enemy's name trimmed, upper-cased and with spaces turned into
/// underscores, plus the small sets of species that bonuses single out.
/// </summary>
internal static class Species
{
    public const string Wingmould = "WHITE_PALACE_FLY";
    public const string Snitchfly = "ROSARY_THIEF";
    public const string Gromling = "CRYPT_WORM";

    /// <summary>
    /// " Bone hunter " becomes "BONE_HUNTER". Only spaces turn into underscores. Null, empty or "-"
    /// gives null.
    /// </summary>
    public static string Key(string name) =>
        string.IsNullOrEmpty(name) || name == "-" ? null : name.Trim().ToUpperInvariant().Replace(' ', '_');

    /// <summary>
    /// Entries must already be in Key form. Matching is exact and case-sensitive.
    /// </summary>
    public static readonly HashSet<string> BigGame = new()
    {
        "BONE_HUNTER_THROW", "ROOF_CRAB", "SONG_HEAVY_SENTRY",
        "BONE_HUNTER_CHIEF", "GLOOM_BEAST", "GIANT_FLEA",
    };

    public static readonly HashSet<string> Shelled = new() { "UNDERSTORE_SMALL", "UNDERSTORE_HEAVY", "PILGRIM_HIKER" };

    public static readonly HashSet<string> Parriers = new()
        { "ARBORIUM_KEEPER", "SONG_ADMINISTRATOR", "FARMER_SCISSORS", "BONE_HUNTER" };

    public static readonly HashSet<string> Explosive =
        new() { "SWAMP_GOOMBA", "SWAMP_MOSQUITO", "ROCK_ROLLER" };
}

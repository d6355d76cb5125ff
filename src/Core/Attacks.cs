/*
 * Maps one damage hook to an AttackKind and a display name through a fixed order of tests. A
 * reported tool decides it outright; after that come path substrings for clawline, drill and
 * skills, then bind effects, and finally the last segment of any path under "Attacks/" picks the
 * needle direction. Earlier tests shadow later ones, so reordering them changes the results.
 */
namespace Stylemeter.Core;

/// <summary>
/// Classifies a damage hook. A reported tool decides it directly; otherwise the hit's
/// hierarchy path does: needle attacks live under an "Attacks" parent, skills under their
/// own named objects.
/// </summary>
internal static class Attacks
{
    public static AttackKind Classify(string path, string tool, bool toolIsSkill, out string name)
    {
        // name starts as the tool, which may be null or empty; the two clawline returns keep it
        // unchanged.
        name = tool;
        if (!string.IsNullOrEmpty(tool))
        {
            return toolIsSkill ? AttackKind.Skill : AttackKind.Tool;
        }

        path ??= "";

        if (path.Contains("Harpoon Dash Damager"))
        {
            return AttackKind.ClawlinePull;
        }

        if (path.Contains("Harpoon Damager"))
        {
            return AttackKind.Clawline;
        }

        // Drill hits are named after the tool.
        if (path.Contains("Screw Attack"))
        {
            name = "Screw Attack";
            return AttackKind.Tool;
        }

        // Overwrites name, and a null result falls through, so name is null for every later
        // return.
        name = SkillByPath(path);
        if (name != null)
        {
            return AttackKind.Skill;
        }

        if (IsBindEffect(path))
        {
            return AttackKind.NeedleSpecial;
        }

        if (!path.Contains("Attacks/"))
        {
            return AttackKind.Other;
        }

        // Takes the text after the last slash. For "X/Attacks/UpSlash" the slot is "UpSlash",
        // which matches "Up" first and yields NeedleUp even though it also contains "Slash".
        var slot = path[(path.LastIndexOf('/') + 1)..];
        if (slot.Contains("Up"))
        {
            return AttackKind.NeedleUp;
        }
        if (slot.Contains("Down"))
        {
            return AttackKind.NeedleDown;
        }
        if (slot.Contains("Dash"))
        {
            return AttackKind.NeedleDash;
        }
        if (slot.Contains("Charge"))
        {
            return AttackKind.NeedleCharge;
        }

        return slot.Contains("Slash") ? AttackKind.NeedleSide : AttackKind.NeedleSpecial;
    }

    /// <summary>
    /// Relies on every needle kind being declared at or before NeedleSpecial in AttackKind.
    /// </summary>
    public static bool IsNeedle(AttackKind kind) => kind <= AttackKind.NeedleSpecial;

    public static bool IsBindEffect(string path) => path != null && path.Contains("Bind Effects/");

    private static string SkillByPath(string path)
    {
        // Checked before "Needle Throw", which is a substring of this path; otherwise Silk Soar
        // would read as Silk Spear.
        if (path.Contains("Super Jump Needle Throw"))
        {
            return "Silk Soar";
        }
        if (path.Contains("Needle Throw"))
        {
            return "Silk Spear";
        }
        if (path.Contains("Sphere Ball"))
        {
            return "Thread Sphere";
        }
        if (path.Contains("ParryDash") || path.Contains("parry_stab"))
        {
            return "Parry";
        }
        if (path.Contains("Silk Charge"))
        {
            return "Silk Charge";
        }
        return null;
    }
}

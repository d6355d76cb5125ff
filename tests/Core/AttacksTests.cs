/*
 * Checks that Attacks.Classify picks an attack's kind and display name from the tool name, skill
 * flag and object path, trying the tool first and the more specific path pieces before the general
 * ones. It also checks that IsNeedle is true for exactly the six needle kinds.
 */
using Stylemeter.Core;
using Xunit;

namespace Stylemeter.Tests;

public class AttacksTests
{
    /// <summary>
    /// Order matters in these rows. 'Harpoon Dash Damager' gives ClawlinePull while 'Harpoon
    /// Damager' gives Clawline, 'Super Jump Needle Throw' gives Silk Soar rather than Silk Spear,
    /// and a Slash under 'Bind Effects' is NeedleSpecial. A null path with an empty tool name falls
    /// to Other with no name.
    /// </summary>
    [Theory]
    [InlineData("Hero/Attacks/Slash", "Straight Pin", false, AttackKind.Tool, "Straight Pin")]   // a tool beats the path
    [InlineData("Hero/Needle Throw", "Silk Spear", true, AttackKind.Skill, "Silk Spear")]
    [InlineData("Hero/Harpoon Dash Damager", null, false, AttackKind.ClawlinePull, null)]
    [InlineData("Hero/Harpoon Damager", null, false, AttackKind.Clawline, null)]
    [InlineData("Hero/Screw Attack/Hit", null, false, AttackKind.Tool, "Screw Attack")]
    [InlineData("Hero/Super Jump Needle Throw/Hit", null, false, AttackKind.Skill, "Silk Soar")]
    [InlineData("Hero/Needle Throw/Hit", null, false, AttackKind.Skill, "Silk Spear")]
    [InlineData("Hero/Attacks/ParryDash", null, false, AttackKind.Skill, "Parry")]
    [InlineData("Hero/Bind Effects/Attacks/Slash", null, false, AttackKind.NeedleSpecial, null)]
    [InlineData("Hero/Attacks/UpSlash", null, false, AttackKind.NeedleUp, null)]                 // Up before Slash
    [InlineData("Hero/Attacks/DownSlash", null, false, AttackKind.NeedleDown, null)]
    [InlineData("Hero/Attacks/DashStab", null, false, AttackKind.NeedleDash, null)]
    [InlineData("Hero/Attacks/ChargeSlash", null, false, AttackKind.NeedleCharge, null)]
    [InlineData("Hero/Attacks/AltSlash", null, false, AttackKind.NeedleSide, null)]
    [InlineData("Hero/Attacks/Spin", null, false, AttackKind.NeedleSpecial, null)]
    [InlineData("Enemy/Spikes", null, false, AttackKind.Other, null)]
    [InlineData(null, "", false, AttackKind.Other, null)]
    public void ClassifiesByToolThenPath(string path, string tool, bool skill, object kind, string name)
    {
        // kind arrives as object and is cast back to AttackKind; the display name comes out
        // through the out parameter.
        Assert.Equal((AttackKind)kind, Attacks.Classify(path, tool, skill, out var got));
        Assert.Equal(name, got);
    }

    [Fact]
    public void OnlyNeedleKindsAreNeedle()
    {
        var needle = new[] { AttackKind.NeedleSide, AttackKind.NeedleUp, AttackKind.NeedleDown, AttackKind.NeedleDash, AttackKind.NeedleCharge, AttackKind.NeedleSpecial };
        // Every enum value is checked, so a kind added to AttackKind fails here unless IsNeedle
        // agrees with this list.
        foreach (var kind in System.Enum.GetValues<AttackKind>())
            Assert.Equal(System.Array.IndexOf(needle, kind) >= 0, Attacks.IsNeedle(kind));
    }
}

/*
 * Checks the fixed tables in Tuning. There must be eight rank names, each of the first seven must
 * start with its tier letters and have more after them, and every character must be one the HUD
 * can draw. The streak windows must be four strictly rising values.
 */
using System.Linq;
using Stylemeter.Core;
using Xunit;

namespace Stylemeter.Tests;

public class TuningTests
{
    // MeterHud cuts these tier letters off the front of names 0 to 6 and draws only these letters.
    private static readonly string[] Tiers = { "D", "C", "B", "A", "S", "SS", "SSS" };
    private const string HudLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+.,:!?'-";

    [Fact]
    public void RankNamesFitTheHud()
    {
        var names = Tuning.Ranks.Select(r => r.Name).ToArray();
        Assert.Equal(8, names.Length);
        for (var i = 0; i < Tiers.Length; i++)
            Assert.True(names[i].StartsWith(Tiers[i]) && names[i].Length > Tiers[i].Length, names[i]);
        Assert.Equal("SSSILKSTORM", names[6]);
        Assert.Equal("SILKSONG", names[7]);
        Assert.All(names, n => Assert.All(n, c => Assert.Contains(c, HudLetters)));
    }

    [Fact]
    public void StreakWindowsWidenToTheLast()
    {
        var w = Tuning.StreakWindows;
        Assert.Equal(4, w.Length);
        // Zip pairs each window with the next one, so {a,b,c,d} gives (a,b), (b,c) and (c,d), and
        // every pair must rise strictly.
        Assert.True(w.Zip(w.Skip(1)).All(p => p.First < p.Second));
    }
}

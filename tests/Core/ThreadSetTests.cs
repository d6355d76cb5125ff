/*
 * Unit tests for ThreadSet, which keeps a wear value called tension for each source key and turns
 * it into a scoring multiplier. Each test builds fresh instances, adds wear with Use, lets it
 * decay with Recover, and then reads Multiplier or Tension. Together they check three things: wear
 * lowers the multiplier steadily but never to zero, a larger SourceCount slows recovery, and the
 * boss flag on Use adds less wear.
 */
using Stylemeter.Core;
using Xunit;

namespace Stylemeter.Tests;

public class ThreadSetTests
{
    [Fact]
    public void WearLowersTheMultiplierButNeverToZero()
    {
        var threads = new ThreadSet();
        var last = threads.Multiplier("needle.ground");
        Assert.Equal(1f, last);
        // Fifty uses of one unit each. No step may raise the multiplier or take it to zero, and
        // after all fifty it must be below half.
        for (var i = 0; i < 50; i++)
        {
            threads.Use("needle.ground", 1f, false);
            var now = threads.Multiplier("needle.ground");
            Assert.True(now <= last && now > 0f);
            last = now;
        }
        Assert.True(last < 0.5f);
        Assert.Equal("needle.ground", threads.LastSource);
        // A key never passed to Use still reads exactly 1, so wear on one source does not carry
        // over to another.
        Assert.Equal(1f, threads.Multiplier("tool:Straight Pin"));
    }

    [Fact]
    public void RecoveryIsSlowerWithMoreSources()
    {
        var few = new ThreadSet { SourceCount = 2 };
        var many = new ThreadSet { SourceCount = 8 };
        foreach (var threads in new[] { few, many })
        {
            threads.Use("skill:Silk Spear", 3f, false);
            threads.Recover(1f);
        }
        Assert.True(few.Tension("skill:Silk Spear") < many.Tension("skill:Silk Spear"));
        Assert.True(many.Tension("skill:Silk Spear") < 3f);
        // A long recovery brings tension to exactly zero and no lower.
        few.Recover(100f);
        Assert.Equal(0f, few.Tension("skill:Silk Spear"));
    }

    [Fact]
    public void ABossFightWearsLess()
    {
        var plain = new ThreadSet();
        var boss = new ThreadSet();
        plain.Use("needle.air", 2f, false);
        boss.Use("needle.air", 2f, true);
        Assert.True(boss.Tension("needle.air") < plain.Tension("needle.air"));
    }
}

/*
 * Checks StyleMeter's rank rules against the Tuning table: promotion with carried overflow,
 * climbing several ranks at once, the cap at the top, rank-scaled drain, and dropping one rank
 * when fill runs out. Force sets a rank and a fill given as a fraction of that rank's Size, while
 * Fill reads back in absolute units.
 */
using Stylemeter.Core;
using Xunit;
using static Stylemeter.Core.Tuning;

namespace Stylemeter.Tests;

public class StyleMeterTests
{
    [Theory]
    [InlineData(0.5f, 0.5f)]   // an overflow bigger than a quarter is carried whole
    [InlineData(0.1f, 0.25f)]  // a smaller one is raised to a quarter of the new rank
    public void PromotionCarriesOverflowWithAQuarterFloor(float overflow, float expected)
    {
        var meter = new StyleMeter();
        meter.Force(0, 0.5f);
        // Half of rank 0's Size fills it exactly, leaving overflow times rank 1's Size to carry.
        meter.Add(0.5f * Ranks[0].Size + overflow * Ranks[1].Size);
        Assert.Equal(1, meter.Rank);
        Assert.Equal(expected * Ranks[1].Size, meter.Fill, 3);
    }

    [Fact]
    public void OneLargeAwardClimbsSeveralRanks()
    {
        var meter = new StyleMeter();
        meter.Force(0, 0f);
        // Enough for ranks 0 and 1 plus half of rank 2, all in one Add.
        meter.Add(Ranks[0].Size + Ranks[1].Size + 0.5f * Ranks[2].Size);
        Assert.Equal(2, meter.Rank);
    }

    [Fact]
    public void TopRankCapsAtFull()
    {
        var meter = new StyleMeter();
        meter.Force(7, 0.5f);
        meter.Add(10 * Ranks[7].Size);
        Assert.Equal(7, meter.Rank);
        Assert.Equal(Ranks[7].Size, meter.Fill);
    }

    [Theory]
    [InlineData(3, 1f)]
    [InlineData(4, TopDrainScale)]
    [InlineData(6, TopDrainScale)]
    [InlineData(7, TopDrainScale * PeakDrainScale)]
    public void DrainIsFasterFromRankFourAndFasterStillAtSeven(int rank, float scale)
    {
        var meter = new StyleMeter();
        meter.Force(rank, 1f);
        meter.Drain(0.1f);
        // From full, 0.1 s of drain must remove Drain times DrainScale times the rank's extra
        // scale times 0.1.
        Assert.Equal(Ranks[rank].Drain * DrainScale * scale * 0.1f, Ranks[rank].Size - meter.Fill, 3);
        // Also requires the extra scale to be above 1 from rank 4 on.
        Assert.True(rank < 4 || scale > 1f);
    }

    [Theory]
    [InlineData(0.2f)]
    [InlineData(10f)]  // a deficit past the rank below still drops only one rank
    public void RunningOutStepsDownToThreeQuarters(float deficit)
    {
        var meter = new StyleMeter();
        meter.Force(3, 0.1f);
        // Removes rank 3's 0.1 fill plus deficit times its Size more.
        meter.Remove((0.1f + deficit) * Ranks[3].Size);
        Assert.Equal(2, meter.Rank);
        Assert.Equal(0.75f * Ranks[2].Size, meter.Fill, 3);
    }

    [Fact]
    public void RunningOutOfRankZeroEndsTheCombo()
    {
        var meter = new StyleMeter();
        var changes = new System.Collections.Generic.List<(int, int)>();
        meter.RankChanged += (from, to) => changes.Add((from, to));
        meter.Add(1f);
        meter.Remove(Ranks[0].Size);
        Assert.False(meter.InCombo);
        // -1 stands for no rank: the Add enters rank 0 and the Remove leaves it.
        Assert.Equal(new[] { (-1, 0), (0, -1) }, changes);
    }
}

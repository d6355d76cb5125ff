using System;
using static Stylemeter.Core.Tuning;

namespace Stylemeter.Core;

/// <summary>
/// Combo meter. Points fill the current rank's span, a full span promotes with the overflow
/// carried, and an empty one drops a rank.
/// </summary>
internal sealed class StyleMeter
{
    private const int TopRankFrom = 4;
    internal const int PeakRank = 7;

    /// <summary>Fill within the current rank: points raised above the rank's base.</summary>
    public float Fill { get; private set; }

    /// <summary>-1 with no combo running, else the index into Tuning.Ranks.</summary>
    public int Rank { get; private set; } = -1;

    public bool InCombo => Rank >= 0;

    /// <summary>The current rank's span: the fill it holds against its drain.</summary>
    public float Size => InCombo ? Ranks[Rank].Size : 0f;

    /// <summary>HUD hook: (previousRank, newRank); -1 when a combo starts or ends.</summary>
    public event Action<int, int> RankChanged;

    /// <summary>Sets the rank directly, the fill at a fraction of its span.</summary>
    public void Force(int rank, float fill)
    {
        // Clamped to -1 through the last rank. At -1 the fill is zero.
        SetRank(Math.Max(-1, Math.Min(Ranks.Length - 1, rank)));
        Fill = InCombo ? Math.Max(0f, Math.Min(1f, fill)) * Size : 0f;
    }

    public void Add(float points)
    {
        if (points <= 0f)
        {
            return;
        }

        if (!InCombo)
        {
            SetRank(0);
            // A new combo starts at rank 0, a quarter full.
            Fill = 0.25f * Size;
        }

        Fill += points;
        // Loops so one large award can climb several ranks. With a size of 100 and a fill of 90,
        // adding 30 carries 20 into the next rank, but never less than a quarter of that rank's
        // size.
        while (Fill >= Size)
        {
            if (Rank == Ranks.Length - 1)
            {
                // The top rank caps at full and the excess is lost.
                Fill = Size;
                return;
            }
            var overflow = Fill - Size;
            SetRank(Rank + 1);
            Fill = Math.Max(overflow, 0.25f * Size);
        }
    }

    public void Drain(float dt)
    {
        if (!InCombo)
        {
            return;
        }
        // Ranks from 4 up drain faster by TopDrainScale, and rank 7 also by PeakDrainScale.
        var topScale = Rank >= TopRankFrom ? TopDrainScale : 1f;
        var peakScale = Rank == PeakRank ? PeakDrainScale : 1f;
        Remove(Ranks[Rank].Drain * DrainScale * topScale * peakScale * dt);
    }

    /// <summary>Takes points off the fill, dropping a rank when it runs out.</summary>
    public void Remove(float points)
    {
        if (!InCombo || points <= 0f)
        {
            return;
        }

        Fill -= points;
        // At most one rank drops per call, and any leftover deficit is discarded.
        if (Fill < 0f)
        {
            StepDown();
        }
    }

    public void DropRank()
    {
        if (InCombo)
        {
            StepDown();
        }
    }

    public void EndCombo()
    {
        if (!InCombo)
        {
            return;
        }
        Fill = 0f;
        SetRank(-1);
    }

    private void StepDown()
    {
        if (Rank == 0)
        {
            EndCombo();
            return;
        }
        SetRank(Rank - 1);
        // A dropped rank starts three quarters full, which gives a moment to recover.
        Fill = 0.75f * Size;
    }

    private void SetRank(int rank)
    {
        var previous = Rank;
        Rank = rank;
        if (previous != rank)
        {
            // Fires only on a real change, including -1 when a combo starts or ends.
            RankChanged?.Invoke(previous, rank);
        }
    }
}

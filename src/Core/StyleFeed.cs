using System.Collections.Generic;

namespace Stylemeter.Core;

/// <summary>
/// Recent scoring actions, newest first, each fading three seconds after its last hit.
/// Rapid repeats of one action collect into a single counted line rather than flooding the column.
/// </summary>
internal sealed class StyleFeed
{
    private const float FeedLingerSeconds = 3f;

    private readonly List<FeedLine> lines = new();

    public IReadOnlyList<FeedLine> Lines => lines;

    public void Push(string name, float points, float now, int weight = 0)
    {
        // Only the newest line merges. The same name after a different action starts a new line,
        // so a name can appear twice.
        if (lines.Count > 0 && lines[0].Name == name)
        {
            Refresh(lines[0], lines[0].Count + 1, points, now, weight);
            return;
        }
        lines.Insert(0, new FeedLine
        {
            Name = name, Count = 1, Points = points, ExpiresAt = now + FeedLingerSeconds, Weight = weight,
        });
    }

    /// <summary>Collects chain repeats into one counted line wherever it is, moving that line
    /// to the front rather than adding a second copy.</summary>
    public void PushChain(string name, int count, float points, float now, int weight = 0)
    {
        // Takes the chain count as given instead of incrementing it. Points still accumulate on an
        // existing line.
        int i = lines.FindIndex(l => l.Name == name);
        FeedLine line = i >= 0 ? lines[i] : new FeedLine { Name = name };
        if (i >= 0)
        {
            lines.RemoveAt(i);
        }
        lines.Insert(0, line);
        Refresh(line, count, points, now, weight);
    }

    /// <summary>
    /// Lines leave only through this call, once the current time reaches ExpiresAt.
    /// </summary>
    public void Expire(float now) => lines.RemoveAll(l => l.ExpiresAt <= now);

    private static void Refresh(FeedLine line, int count, float points, float now, int weight)
    {
        line.Count = count;
        // Points add up while Count is replaced, and every refresh restarts the linger.
        line.Points += points;
        line.ExpiresAt = now + FeedLingerSeconds;
        if (weight > line.Weight) line.Weight = weight;
    }
}

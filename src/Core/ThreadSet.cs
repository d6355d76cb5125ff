using System;
using System.Collections.Generic;
using System.Linq;

namespace Stylemeter.Core;

/// <summary>
/// The wear of each attack source ("needle.ground", "tool:Straight Pin", ...). Every use pulls
/// that source's thread tighter, a taut thread pays less, and time slackens all of them, so a
/// combo pays best when it keeps changing what it hits with.
/// </summary>
internal sealed class ThreadSet
{
    /// <summary>Tension up to this still pays in full.</summary>
    private const float SlackLimit = 1f;
    /// <summary>How fast the multiplier falls past the slack: at tension 3 it is one half.</summary>
    private const float Falloff = 0.5f;
    /// <summary>A boss leaves less room to vary, so its fight wears half as much.</summary>
    private const float BossWear = 0.5f;
    /// <summary>Tension relaxed per second, shared out across the sources on offer.</summary>
    private const float Recovery = 2f;

    private readonly Dictionary<string, float> tension = new();
    private int sourceCount = 4;

    /// <summary>How many sources the crest offers, at least 1. More sources relax each thread
    /// more slowly, so a richer build has to rotate more.</summary>
    public int SourceCount
    {
        set => sourceCount = Math.Max(1, value);
    }

    /// <summary>The source of the last use; null before any.</summary>
    public string LastSource { get; private set; }

    public float Tension(string source) =>
        source != null && tension.TryGetValue(source, out var t) ? t : 0f;

    /// <summary>1 for a slack thread, falling as the tension rises, never to zero.</summary>
    public float Multiplier(string source)
    {
        var over = Tension(source) - SlackLimit;
        return over <= 0f ? 1f : 1f / (1f + over * Falloff);
    }

    public void Use(string source, float wear, bool bossFight)
    {
        tension[source] = Tension(source) + wear * (bossFight ? BossWear : 1f);
        LastSource = source;
    }

    public void Recover(float dt)
    {
        var step = Recovery / sourceCount * dt;
        foreach (var source in tension.Keys.ToList())
        {
            tension[source] = Math.Max(0f, tension[source] - step);
        }
    }

    public void Reset() => tension.Clear();

    public static ThreadState StateOf(float tension) =>
        tension <= SlackLimit ? ThreadState.Slack
        : tension <= 3f ? ThreadState.Taut
        : tension <= 5f ? ThreadState.Strained
        : ThreadState.Fraying;
}

/// <summary>A thread's tension in words; the HUD prints it in lower case.</summary>
internal enum ThreadState
{
    Slack,
    Taut,
    Strained,
    Fraying,
}

using System;

namespace Stylemeter.Core;

/// <summary>
/// Height bonus: each scored action taken while airborne raises the multiplier for the next
/// one, up to 2x. Clinging to a wall doesn't raise it; staying on the ground past a short
/// grace window resets it to 1x.
/// </summary>
internal sealed class HeightTracker
{
    private const float HeightGrace = 0.25f;
    private const float HeightMax = 2f;
    private const float HeightStep = 0.1f;

    private bool grounded = true;
    private bool onWall;
    private float landedAt = float.NegativeInfinity;

    /// <summary>The multiplier banked for the next action.</summary>
    public float Multiplier { get; private set; } = 1f;

    public void Observe(float now, bool onGround, bool wall)
    {
        // A wall only counts while off the ground.
        onWall = wall && !onGround;
        if (!onGround)
        {
            grounded = false;
            return;
        }
        // The landing time is set only on touchdown, so staying grounded measures from the first
        // grounded frame.
        if (!grounded)
        {
            grounded = true;
            landedAt = now;
        }
        // Staying grounded past the grace window resets the multiplier.
        if (now - landedAt > HeightGrace)
        {
            Multiplier = 1f;
        }
    }

    /// <summary>
    /// An action within 0.25 s of landing still uses the bank. landedAt starts at negative
    /// infinity, so the tracker starts grounded and not airborne.
    /// </summary>
    public bool Airborne(float now) => !grounded || now - landedAt <= HeightGrace;

    /// <summary>The multiplier a scored action would take, without taking it.</summary>
    public float Current(float now) => Airborne(now) ? Multiplier : 1f;

    /// <summary>What the next action is worth, then raise the bank.</summary>
    public float Take(float now)
    {
        if (!Airborne(now))
        {
            return 1f;
        }
        // The action takes the value from before the raise.
        var taken = Multiplier;
        if (!onWall)
        {
            // Each airborne action off the wall adds 0.1: 1.0, 1.1, and so on. The eleventh action
            // takes 2.0 and the bank stays there.
            Multiplier = Math.Min(HeightMax, Multiplier + HeightStep);
        }
        return taken;
    }
}

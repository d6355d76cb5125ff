using System;
using System.Collections.Generic;
using GlobalSettings;
using Stylemeter.Core;
using UnityEngine;

namespace Stylemeter.Game;

/// <summary>
/// The graze bonus: an enemy attack passing close to the hero without
/// touching her, while she is airborne or dashing and open to damage.
/// </summary>
internal static class GrazeWatcher
{
    /// <summary>Distance past the hurtbox that still counts as close.</summary>
    private const float Margin = 1f;

    private static BoxCollider2D? hurtbox;
    /// <summary>
    /// OverlapBox fills at most 32 results; further colliders are not seen that frame.
    /// </summary>
    private static readonly Collider2D[] Nearby = new Collider2D[32];
    /// <summary>
    /// Keyed by the DamageHero's instance ID, so several colliders of one attack merge into one
    /// pass.
    /// </summary>
    private static readonly Dictionary<int, Pass> Passes = new();
    private static readonly List<int> Gone = new();
    /// <summary>
    /// Triggers count and layers are ignored, since attack hitboxes are often triggers.
    /// </summary>
    private static readonly ContactFilter2D Filter = new() { useLayerMask = false, useTriggers = true };

    /// <summary>How long a pass may be silent before it counts as gone.</summary>
    private const float LeaveGap = 0.15f;

    /// <summary>Longest time a pass may linger and still count as an attack passing.</summary>
    private const float MaxExposure = 1.5f;

    private sealed class Pass
    {
        public DamageHero? Attack;
        public float First, Last;
        public bool Moving;
        public bool Spoiled;
    }

    public static void Tick(HeroController hero, float now)
    {
        // Cached, and looked up again once Unity reports it destroyed. Until it is found, no
        // passes are tracked.
        if (!hurtbox)
        {
            var box = hero.GetComponentInChildren<HeroBox>(true);
            hurtbox = box ? box.GetComponent<BoxCollider2D>() : null;
            if (!hurtbox)
            {
                return;
            }
        }

        var state = hero.cState;
        bool open = hero.CanTakeDamage() && !state.invulnerable && !state.parrying;
        bool moving = !state.onGround || state.dashing;
        var bounds = hurtbox.bounds;
        // The margin applies on every side. For example, a 1x2 hurtbox is checked as 3x4.
        var size = (Vector2)bounds.size + Vector2.one * (Margin * 2);

        int found = Physics2D.OverlapBox(bounds.center, size, 0f, Filter, Nearby);
        for (int i = 0; i < found; i++)
        {
            var attack = AttackOf(Nearby[i]);
            if (!attack)
            {
                continue;
            }

            int id = attack.GetInstanceID();
            if (!Passes.TryGetValue(id, out var pass))
            {
                Passes[id] = pass = new Pass { Attack = attack, First = now };
            }

            pass.Last = now;
            // Both flags are sticky. One airborne or dashing frame makes the pass count as moving,
            // and one frame not open to damage spoils it.
            pass.Moving |= moving;
            pass.Spoiled |= !open;
        }

        // Keys are gathered first because a dictionary cannot be changed while it is enumerated.
        Gone.Clear();
        foreach (var pair in Passes)
        {
            // A pass closes 0.15 s after its last overlap, so a graze is reported that long after
            // the attack leaves.
            if (now - pair.Value.Last > LeaveGap)
            {
                Gone.Add(pair.Key);
            }
        }

        foreach (int id in Gone)
        {
            var pass = Passes[id];
            Passes.Remove(id);

            // pass.Attack is checked again because the attack may have been destroyed while the
            // pass was open.
            if (!pass.Spoiled && pass.Moving &&
                pass.Last - pass.First <= MaxExposure && pass.Attack)
            {
                EngineHost.Grazed(EnemyFinder.Owner(pass.Attack));
            }
        }
    }

    /// <summary>
    /// Spoils every pass still open, so none of them counts as a graze when
    /// it closes; used when the hero parries, clashes or is hit.
    /// </summary>
    public static void Spoil()
    {
        foreach (var pass in Passes.Values)
        {
            pass.Spoiled = true;
        }
    }

    /// <summary>Drops every pass still open when the scene turns over.</summary>
    public static void Clear() => Passes.Clear();

    /// <summary>
    /// The enemy attack on a collider, or null for anything that is not one,
    /// such as the enemies' own bodies.
    /// </summary>
    private static DamageHero? AttackOf(Collider2D collider)
    {
        // Colliders carrying a HealthManager are enemy bodies, not attacks.
        if (!collider || collider.GetComponent<HealthManager>())
        {
            return null;
        }

        // Bodies may deal damage too, but they are not weapons.
        if (collider.name.IndexOf("Body", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return null;
        }

        var damage = collider.GetComponent<DamageHero>();
        return damage && damage.enabled && damage.damageDealt > 0 &&
                damage.hazardType == GlobalEnums.HazardType.ENEMY
            ? damage
            : null;
    }
}

/*
 * Relays game events into a single StyleEngine and logs what it awards. Init must run first: it
 * creates the engine, ties its settings to the plugin config in both directions and subscribes to
 * award, rank and silk events. Update runs once per frame: it reads the hero, feeds Observe and
 * Tick, recounts thread sources and attack tools every five seconds, runs the watchers and logs
 * the meter. Each event entry point goes through On or Say, which check Running, refresh the hero
 * observation and call the engine inside Guard. The first exception sets the shared stopped flag,
 * and every later entry point then returns without acting.
 */
using System;
using BepInEx;
using HarmonyLib;
using Stylemeter.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Tuning = Stylemeter.Core.Tuning;

namespace Stylemeter.Game;

/// <summary>
/// Feeds game observations to the engine. Every entry point runs guarded, so
/// a failure stops the engine rather than crashing the game.
/// </summary>
internal static class EngineHost
{
    /// <summary>
    /// Null until Init runs. While it is null, Running is false, so every entry point does nothing.
    /// </summary>
    public static StyleEngine? Engine { get; private set; }

    /// <summary>
    /// Set by Guard on the first exception. Nothing in this class clears it, so the engine stays
    /// off until the process restarts.
    /// </summary>
    private static bool stopped;

    /// <summary>Frame on which a taunt was last spent.</summary>
    private static int tauntFrame = -1;

    /// <summary>
    /// When the thread sources and attack tools were last counted. They are
    /// recounted every few seconds rather than every frame.
    /// </summary>
    private static float sourcesCheckedAt = float.NegativeInfinity;

    /// <summary>Last time the live meter state was logged.</summary>
    private static float meterLoggedAt = float.NegativeInfinity;

    /// <summary>
    /// The spike tink and the pogo bounce arrive as separate events, so the
    /// bonus is inferred from the two happening within this window.
    /// </summary>
    private const float SpikePogoWindow = 0.3f;

    /// <summary>
    /// Negative infinity means no tink is pending. Any difference against it is then infinite and
    /// never falls inside SpikePogoWindow.
    /// </summary>
    private static float lastSpikeTink = float.NegativeInfinity;
    /// <summary>
    /// Same convention as lastSpikeTink. SpikePogo resets both so one tink and bounce pair yields
    /// one bonus.
    /// </summary>
    private static float lastBounce = float.NegativeInfinity;
    /// <summary>
    /// Seconds between METER lines while a combo is running.
    /// </summary>
    private const float MeterLogPeriod = 2f;

    /// <summary>
    /// Whether the engine exists, has not stopped after an error, and the
    /// meter is enabled.
    /// </summary>
    private static bool Running => Engine != null && !stopped && Plugin.MeterEnabled.Value;

    /// <summary>
    /// Running total of silent award points since the last METER line. It is only zeroed when a
    /// line is actually logged, so points gathered outside a combo carry into the next line.
    /// </summary>
    private static float silentPoints;

    public static void Init()
    {
        // Settings are bound before the event handlers are attached, so the engine starts with the
        // config values.
        Engine = new StyleEngine();
        BindSettings(Engine.Settings);

        // Non-silent awards are logged with their breakdown: total, base, then the thread, height
        // and boss multipliers.
        Engine.Awarded += a =>
        {
            // Silent awards are folded into the next meter line instead of
            // filling the log.
            if (a.Silent)
            {
                silentPoints += a.Total;
                return;
            }

            if (!Plugin.LogStyle.Value)
            {
                return;
            }

            // Invariant formatting keeps '.' as the decimal separator whatever the system culture
            // is. A sample line: "STYLE +12.5 Name (10 x1.25 x1 x1) src=- rank=-".
            Plugin.Out(FormattableString.Invariant(
                $"STYLE +{a.Total:0.#} {a.Name} ({a.Base:0.#} x{a.Thread:0.##} ") +
                FormattableString.Invariant(
                    $"x{a.Height:0.##} x{a.Boss:0.#}) src={a.Source ?? "-"} {MeterText()}"));
        };

        // RankName prints "-" for a negative rank index, so entering or leaving a rank shows as
        // "-" on one side.
        Engine.Meter.RankChanged += (from, to) =>
        {
            if (Plugin.LogStyle.Value)
            {
                Plugin.Out($"RANK {RankName(from)} -> {RankName(to)}");
            }
        };

        // Grants one silk through the hero controller. It is skipped if no hero instance exists at
        // that moment.
        Engine.SilkEarned += () =>
        {
            var hero = HeroController.instance;
            if (!hero)
            {
                return;
            }

            hero.AddSilk(1, true);
            Plugin.Out("SILK +1 for SILKSONG held");
        };
    }

    /// <summary>
    /// Connects the settings to the config, both ways: the options screen and
    /// the config file keep the same fields, so changing one is reflected in
    /// the other instead of being silently different sessions.
    /// </summary>
    private static void BindSettings(StyleSettings settings)
    {
        // Copies the config into the settings once before the change handlers below are attached.
        settings.PointsMultiplier = Plugin.PointsMultiplier.Value;
        settings.LoadDisabled(Plugin.DisabledBonuses.Value);
        settings.IsSilkRewardOn = Plugin.SilkReward.Value;
        // Silk reward only flows from config to settings. The settings Changed handler below does
        // not write it back.
        Plugin.SilkReward.SettingChanged += (_, _) => settings.IsSilkRewardOn = Plugin.SilkReward.Value;

        // Saved the moment it changes, so closing the game straight after
        // does not lose it.
        settings.Changed += () =>
        {
            Plugin.PointsMultiplier.Value = settings.PointsMultiplier;
            // Compares before writing so a value already in the config is not set again. The
            // config-side handler makes the same comparison, so a change does not echo back and
            // reload the list it just saved.
            if (Plugin.DisabledBonuses.Value != settings.DisabledText)
            {
                Plugin.DisabledBonuses.Value = settings.DisabledText;
            }
        };

        Plugin.PointsMultiplier.SettingChanged += (_, _) => settings.PointsMultiplier = Plugin.PointsMultiplier.Value;
        Plugin.DisabledBonuses.SettingChanged += (_, _) =>
        {
            if (Plugin.DisabledBonuses.Value != settings.DisabledText)
            {
                settings.LoadDisabled(Plugin.DisabledBonuses.Value);
            }
        };
    }

    /// <summary>Called once per frame by the update pump.</summary>
    public static void Update()
    {
        // When the engine is missing, stopped or the meter is off, the frame does nothing, and the
        // watchers do not tick either.
        if (!Running)
        {
            return;
        }

        Guard(() =>
        {
            // With no readable hero state the whole frame is skipped, including the watchers and
            // the meter log.
            if (!HeroProbe.TryRead(out var state))
            {
                return;
            }

            float now = Time.time;
            // The state is observed at the current time before Tick advances the engine by
            // deltaTime. Tick receives whether drain is active this frame.
            Engine!.Observe(now, state);
            Engine.Tick(now, Time.deltaTime, HeroProbe.DrainActive());

            // sourcesCheckedAt starts at negative infinity, so the first running frame counts
            // sources at once, then again once more than five seconds have passed.
            if (now - sourcesCheckedAt > 5f)
            {
                sourcesCheckedAt = now;
                Engine.Threads.SourceCount = HeroProbe.SourceCount();
                Engine.AttackTools = HeroProbe.AttackTools();
            }

            // GrazeWatcher runs directly inside Guard. The other three watchers go through
            // HookGuard.Run under a label.
            GrazeWatcher.Tick(HeroController.instance, now);
            HookGuard.Run("hero watch", () => HeroWatch.Tick(HeroController.instance, now));
            HookGuard.Run("tool watch", () => ToolWatch.Tick(now));
            HookGuard.Run("enemy watch", () => EnemyWatch.Tick(now));
            LogMeter(now);
        });
    }

    /// <summary>
    /// Logs the meter state every couple of seconds while a combo runs,
    /// together with the silent points gathered since the last line.
    /// </summary>
    private static void LogMeter(float now)
    {
        // Logs only when style logging is on, a combo is active, and at least MeterLogPeriod has
        // passed since the last line.
        if (!Plugin.LogStyle.Value || !Engine!.Meter.InCombo || now - meterLoggedAt < MeterLogPeriod)
        {
            return;
        }

        meterLoggedAt = now;
        string? src = Engine.Threads.LastSource;
        // Shows the tension state and name of the last thread source, or "-" when there is none.
        string thread = src == null ? "-" : $"{ThreadSet.StateOf(Engine.Threads.Tension(src))} {src}";
        // Appends " paused" when drain is not active.
        string paused = HeroProbe.DrainActive() ? "" : " paused";

        Plugin.Out(
            FormattableString.Invariant(
                $"METER {MeterText()} height=x{Engine.Height.Current(now):0.0#} thread={thread}") +
            FormattableString.Invariant(
                $" silent=+{silentPoints:0}{paused}"));

        // Zeroed here so each line reports only the silent points since the previous line.
        silentPoints = 0f;
    }

    public static void OnSceneChanged(Scene from, Scene to)
    {
        // The per-scene watchers and the registry are cleared before the Running check, so stale
        // data is dropped even when the meter is off or stopped.
        EnemyRegistry.Clear();
        GrazeWatcher.Clear();
        HeroWatch.Clear();
        ToolWatch.Clear();
        EnemyWatch.Clear();
        if (!Running)
        {
            return;
        }

        Guard(() =>
        {
            // Returning to the title resets the engine.
            if (to.name == "Quit_To_Menu" || to.name == "Menu_Title")
            {
                // Reaching the title screen calls OnQuitToMenu, and then still falls through to
                // the ordinary OnSceneChanged.
                Engine!.OnQuitToMenu();
            }

            Engine!.OnSceneChanged();
        });
    }

    // -----------------------------------------------------------------------
    // Hit relay
    // -----------------------------------------------------------------------

    private static float DistanceTo(HealthManager target)
    {
        // Returns 0 when either the hero or the target is gone, so a missing object reads as
        // point-blank range.
        var hero = HeroController.instance;
        return hero && target ? Vector2.Distance(hero.transform.position, target.transform.position) : 0f;
    }

    /// <summary>Distance to the nearest living foe.</summary>
    public static float NearestEnemyDistance() => NearestEnemy();

    /// <summary>
    /// Searches every HealthManager in the scene on each call and skips destroyed, inactive, dead
    /// or zero-hp ones. Returns positive infinity when there is no hero or no living foe.
    /// </summary>
    private static float NearestEnemy()
    {
        var hero = HeroController.instance;
        if (!hero)
        {
            return float.PositiveInfinity;
        }

        var origin = (Vector2)hero.transform.position;
        float best = float.PositiveInfinity;
        foreach (var health in UnityEngine.Object.FindObjectsByType<HealthManager>(FindObjectsSortMode.None))
        {
            if (!health || !health.isActiveAndEnabled || health.GetIsDead() || health.hp <= 0)
            {
                continue;
            }

            best = Mathf.Min(best, Vector2.Distance(origin, health.transform.position));
        }

        return best;
    }

    public static void Hit(HealthManager target, HitInstance hit, int hpBefore, int hpAfter, bool killed,
        HitContext context)
    {
        // Only hero damage is handled here. Other damage to enemies arrives through WorldHit.
        if (!Running || !hit.IsHeroDamage)
        {
            return;
        }

        Guard(() =>
        {
            // The attack kind is classified from the hit source's path, the tool's name and
            // whether the tool is a Skill. The tool name to report comes back through toolName.
            var tool = hit.RepresentingTool;
            string path = Describe.PathOf(hit.Source);
            AttackKind kind = Attacks.Classify(path, tool ? tool.name : null,
                tool != null && tool.Type == ToolItemType.Skill, out string? toolName);

            var enemy = EnemyRegistry.Get(target);
            float distance = DistanceTo(target);

            // Only kills produce a FOE log line.
            if (killed && Plugin.LogStyle.Value)
            {
                Plugin.Out(FormattableString.Invariant(
                    $"FOE {target.name} kind={kind} tool=\"{toolName ?? "-"}\" dist={distance:0.0}") +
                    FormattableString.Invariant(
                        $" large={enemy.Large} flying={enemy.Flying} black={enemy.BlackThreaded}"));
            }

            // Refreshes the hero state so the engine judges this hit against where the hero is
            // now.
            Observe();

            // SwingId is 0 when there is no source. Taunted is true only when TauntSpent ran in
            // this same frame. WallSlash and DashFinisher test the last path segment.
            var evt = new HitEvent
            {
                Time = Time.time,
                Enemy = enemy,
                Kind = kind,
                Tool = toolName,
                SwingId = hit.Source ? hit.Source.GetInstanceID() : 0,
                HpBefore = hpBefore,
                HpAfter = hpAfter,
                Killed = killed,
                Crit = hit.CriticalHit,
                Taunted = tauntFrame == Time.frameCount,
                Element = ElementOf(hit),
                Explosion = hit.AttackType == AttackTypes.Splatter,
                Flags = hit.ToolDamageFlags,
                Zap = hit.ZapDamageTicks > 0,
                HunterCombo = hit.HunterCombo,
                RageHit = hit.RageHit,
                FromBind = Attacks.IsBindEffect(path),
                Distance = distance,
                PiercedGuard = context.Pierced,
                Flanked = context.Flanked,
                Backstab = context.Backstab,
                WallSlash = Leaf(path).Contains("Wall"),
                DashFinisher = Leaf(path).Contains("RecoilStab"),
            };

            // The source and time are captured once for the lambdas below.
            var source = hit.Source;
            float now = Time.time;

            // Each tool-specific check is queried only for its own tool, or for a needle charge.
            // The last argument of HookGuard.Get is the value used if the check fails.
            evt.ChargeHeld = kind == AttackKind.NeedleCharge
                ? HookGuard.Get("patience", () => HeroWatch.ChargeHeldFor(now), 0f)
                : 0f;
            evt.DodgedThrough = toolName == "Silk Charge" &&
                HookGuard.Get("thread the needle", () => HeroWatch.DartedThrough(target), false);
            evt.ReturnLeg = Tools.IsCurveclaw(toolName) &&
                HookGuard.Get("boomerang", () => ToolWatch.OnReturnLeg(source), false);
            evt.AfterWallBounce = toolName == "Shakra Ring" &&
                HookGuard.Get("trick shot", () => ToolWatch.AfterWallBounce(source), false);
            evt.WheelClimbed = toolName == "Cogwork Saw" &&
                HookGuard.Get("wall ride", () => ToolWatch.WheelClimbed(source), false);
            evt.Shrapnel = toolName == "Sting Shard" &&
                HookGuard.Get("shrapnel", () => ToolWatch.IsShrapnel(source), false);
            // WallSlash already set from the path stays true. Otherwise HeroWatch decides from the
            // source.
            evt.WallSlash = evt.WallSlash ||
                HookGuard.Get("blueprint", () => HeroWatch.FromWall(source, now), false);

            // The enemy watch fills in what it knows about the foe; if it
            // fails, the hit goes on as it was.
            evt = HookGuard.Get("enemy watch",
                () =>
                {
                    // Read fills a copy. The copy replaces evt only when Get returns it, and the
                    // fallback is evt as already built.
                    var e = evt;
                    EnemyWatch.Read(target, now, ref e);
                    return e;
                },
                evt);

            // Recorded after Read, so Read sees the foe's state from before this hit.
            HookGuard.Run("enemy watch", () => EnemyWatch.HitByHornet(target, now));

            // The engine receives the fully filled event.
            Engine!.OnHit(evt);
        });
    }

    /// <summary>
    /// Falls back to the zap ticks when neither the element nor the attack type names one. For
    /// example, element None with type Nail and ZapDamageTicks 2 gives Lightning.
    /// </summary>
    internal static Element ElementOf(HitInstance hit)
    {
        var element = ElementOf(hit.NailElement, hit.AttackType);
        return element != Element.None
            ? element
            : hit.ZapDamageTicks > 0 ? Element.Lightning : Element.None;
    }

    /// <summary>
    /// The element of an attack, from either its nail element or its attack
    /// type.
    /// </summary>
    internal static Element ElementOf(NailElements element, AttackTypes type)
    {
        // Checks run in order: Fire first, then Poison, then SpellSmall as Lightning. A fire nail
        // on a SpellSmall attack therefore gives Fire.
        if (element == NailElements.Fire || type == AttackTypes.ThornCounter)
        {
            return Element.Fire;
        }

        if (element == NailElements.Poison)
        {
            return Element.Poison;
        }

        return type == AttackTypes.SpellSmall ? Element.Lightning : Element.None;
    }

    /// <summary>
    /// Returns the text after the last '/': "A/B/Wall Slash" gives "Wall Slash". A path with no
    /// slash comes back whole, and null gives "".
    /// </summary>
    private static string Leaf(string path)
    {
        if (path == null)
        {
            return "";
        }

        int slash = path.LastIndexOf('/');
        return slash >= 0 ? path.Substring(slash + 1) : path;
    }

    public static void WorldHit(HealthManager target, HitInstance hit, bool killed)
    {
        // Handles damage to an enemy that did not come from the hero.
        On(() =>
        {
            var enemy = EnemyRegistry.Get(target);
            var hazard = HazardOf(target, hit);

            // A deflected strike that lands on the foe is the return-to-sender
            // bonus.
            bool repelled = HookGuard.Get("return to sender",
                () => ToolWatch.WasDeflected(hit.Source) ||
                      (enemy.BossKey == "SPINNER" && ToolWatch.RecentLooseClash(2f)),
                false);

            if (Plugin.LogStyle.Value)
            {
                Plugin.Out($"WORLDHIT {target.name} hazard={hazard} type={hit.AttackType} killed={killed} " +
                           $"deflected={repelled} src={Describe.PathOf(hit.Source)}");
            }

            if (repelled)
            {
                Engine!.OnReturnToSender(Time.time, enemy);
                // After return to sender, the death or hit below reports Hazard.Other instead of
                // the hazard HazardOf chose.
                hazard = Hazard.Other;
            }

            // A kill goes to OnEnemyDied with a DeathCause. A non-lethal hit goes to OnWorldHit.
            if (killed)
            {
                Engine!.OnEnemyDied(Time.time, enemy,
                    new DeathCause { Hazard = hazard, Element = ElementOf(hit) });
            }
            else
            {
                Engine!.OnWorldHit(Time.time, enemy, hazard);
            }
        });
    }

    public static void EnemyDied(HealthManager target, DeathCause cause)
    {
        // The DeathCause is passed through unchanged, with the foe resolved through the registry.
        On(() => Engine!.OnEnemyDied(Time.time, EnemyRegistry.Get(target), cause));
    }

    public static void TickDamage(HealthManager target, Element element)
    {
        On(() =>
        {
            if (Plugin.LogStyle.Value)
            {
                // Logs the target's remaining hp as the tick arrives.
                Plugin.Out($"TICK {target.name} element={element} hp={target.hp}");
            }

            Engine!.OnTickDamage(Time.time, EnemyRegistry.Get(target), element);
        });
    }

    /// <summary>
    /// The attack type decides first, and Generic maps to Enemy. Next come the Acid and Lava
    /// special flags. Last, a source under a HealthManager other than the target counts as Enemy; a
    /// source under the target itself, or no source, gives Other.
    /// </summary>
    private static Hazard HazardOf(HealthManager target, HitInstance hit)
    {
        switch (hit.AttackType)
        {
            case AttackTypes.Acid: return Hazard.Acid;
            case AttackTypes.Lava:
            case AttackTypes.HotSpring: return Hazard.Lava;
            case AttackTypes.Spikes: return Hazard.Spikes;
            case AttackTypes.Hazard: return Hazard.Trap;
            case AttackTypes.Splatter: return Hazard.Explosion;
            case AttackTypes.Generic: return Hazard.Enemy;
        }

        // Otherwise the hit may carry its hazard as a special type.
        if ((hit.SpecialType & SpecialTypes.Acid) != 0)
        {
            return Hazard.Acid;
        }

        if ((hit.SpecialType & SpecialTypes.Lava) != 0)
        {
            return Hazard.Lava;
        }

        var origin = hit.Source != null ? hit.Source.GetComponentInParent<HealthManager>() : null;
        return origin != null && origin != target ? Hazard.Enemy : Hazard.Other;
    }

    // -----------------------------------------------------------------------
    // Counter events
    // -----------------------------------------------------------------------

    public static void ToolUsed(ToolItem tool, bool auto)
    {
        // ToolWatch records the throw before the Running check, so it tracks throws even when the
        // meter is off.
        ToolWatch.ToolThrown(tool);
        On(() => Engine!.OnToolUsed(Time.time, tool.name,
            tool.Type == ToolItemType.Skill, auto));
    }

    public static void FlintslateExpired() => On(() => Engine!.OnFlintslateExpired(Time.time));

    public static void GlideStarted()
    {
        On(() => Engine!.OnGlideStarted(Time.time));
    }

    public static void GlideEnded()
    {
        On(() => Engine!.OnGlideEnded(Time.time));
    }

    public static void BossDeath() => On(() => Engine!.OnBossDeath(Time.time));

    public static void BossTitle(HealthManager boss, string key)
    {
        // Marking happens first and regardless of Running, so the registry lookup inside already
        // carries the boss key.
        EnemyRegistry.MarkBoss(boss, key);
        On(() => Engine!.OnBossTitle(Time.time, EnemyRegistry.Get(boss)));
    }

    public static void Clash(HealthManager enemy, bool parryCounter)
    {
        // Open graze passes are spoiled before, and regardless of, the engine call.
        GrazeWatcher.Spoil();
        On(() => Engine!.OnClash(Time.time, Info(enemy), parryCounter));
    }

    public static void EnemyStunned(HealthManager enemy)
    {
        // A missing enemy logs as "-", and Info hands the engine null.
        Say($"STUN {(enemy ? enemy.name : "-")}",
            () => Engine!.OnEnemyStunned(Time.time, Info(enemy)));
    }

    public static void EnemyFell(HealthManager enemy)
    {
        Say($"FELL {(enemy ? enemy.name : "-")}",
            () => Engine!.OnEnemyFell(Time.time, Info(enemy)));
    }

    public static void BossHealed(HealthManager enemy)
    {
        Say($"HEALED {(enemy ? enemy.name : "-")} hp={(enemy ? enemy.hp : 0)}",
            () => Engine!.OnBossHealed(Time.time, Info(enemy)));
    }

    public static void BindBroken(HealthManager enemy)
    {
        Say($"BINDBREAK {(enemy ? enemy.name : "-")}",
            () => Engine!.OnBindBroken(Time.time, Info(enemy)));
    }

    public static void Parried(HealthManager enemy)
    {
        GrazeWatcher.Spoil();
        On(() => Engine!.OnParry(Time.time, Info(enemy)));
    }

    public static void Evaded(HealthManager enemy)
    {
        On(() => Engine!.OnEvade(Time.time, Info(enemy)));
    }

    public static void Grazed(HealthManager enemy)
    {
        On(() => Engine!.OnGraze(Time.time, Info(enemy)));
    }

    public static void HeroDamaged(GlobalEnums.HazardType hazard)
    {
        // Graze passes are spoiled even when the engine is not running.
        GrazeWatcher.Spoil();

        // The last attacker is taken as the foe who struck.
        var attacker = DefenseHooks.LastAttacker;
        if (attacker)
        {
            // The watch is told which foe owns the transform of the last attacker, when there is
            // one.
            EnemyWatch.HurtBy(EnemyFinder.Owner(attacker.transform), Time.time);
        }

        // The first flag is true for a non-hazard hit, the second for an explosion.
        On(() => Engine!.OnHeroDamaged(Time.time,
            hazard == GlobalEnums.HazardType.NON_HAZARD, hazard == GlobalEnums.HazardType.EXPLOSION));
    }

    public static void PogoBounce()
    {
        // Tink at 10.0 and bounce at 10.2 gives 0.2 ≤ 0.3, so SpikePogo fires. A bounce at 10.4
        // would not. SpikeTink makes the mirror check, so either order works.
        lastBounce = Time.time;
        if (lastBounce - lastSpikeTink <= SpikePogoWindow)
        {
            // The spike pogo is reported before the plain pogo bounce.
            SpikePogo();
        }

        On(() => Engine!.OnPogoBounce(Time.time));
    }

    public static void BellBlocked(HealthManager enemy)
    {
        Say("SAVE bell", () => Engine!.OnBellBlocked(Time.time, Info(enemy)));
    }

    public static void ReserveBind()
    {
        Say("BIND reserve", () => Engine!.OnReserveBind(Time.time));
    }

    public static void Restocked(int charges)
    {
        Say($"RESTOCK +{charges}", () => Engine!.OnRestock(Time.time));
    }

    public static void Pickpocket(HealthManager enemy, int rosaries)
    {
        Say($"STEAL {(enemy ? enemy.name : "-")} rosaries={rosaries}",
            () => Engine!.OnPickpocket(Time.time, Info(enemy)));
    }

    public static void SpringBounce() => On(() => Engine!.OnSpringBounce(Time.time));

    public static void SpikeTink()
    {
        // A tink alone reaches the engine only as part of a spike pogo.
        lastSpikeTink = Time.time;
        if (lastSpikeTink - lastBounce <= SpikePogoWindow)
        {
            SpikePogo();
        }
    }

    private static void SpikePogo()
    {
        // Both times are reset so neither event can pair again with a later one.
        lastSpikeTink = lastBounce = float.NegativeInfinity;
        Say("POGO spikes", () => Engine!.OnSpikePogo(Time.time));
    }

    public static void DownDash() => On(() => Engine!.OnDownDash(Time.time));

    public static void WallJump() => On(() => Engine!.OnWallJump(Time.time));

    public static void DoubleJump() => On(() => Engine!.OnDoubleJump(Time.time));

    public static void Taunted()
    {
        On(() => Engine!.OnTaunt(Time.time));
    }

    public static void TauntSpent()
    {
        // Only the frame number is stored. Hit compares it with Time.frameCount, so only hits in
        // this same frame are taunted.
        tauntFrame = Time.frameCount;
    }

    public static void BindStarted()
    {
        HeroWatch.BindStarted();
        On(() => Engine!.OnBindStarted(Time.time));
    }

    public static void BindCompleted()
    {
        On(() =>
        {
            // The distance is measured when the bind completes. When a dive is reported,
            // OnDesolateDive goes to the engine before OnBindCompleted.
            float range = NearestEnemy();
            bool dive = HeroWatch.TakeDive();
            if (Plugin.LogStyle.Value)
            {
                Plugin.Out(FormattableString.Invariant($"BIND nearest={range:0.0}{(dive ? " dive" : "")}"));
            }

            if (dive)
            {
                Engine!.OnDesolateDive(Time.time);
            }

            Engine!.OnBindCompleted(Time.time, range);
        });
    }

    public static void DiceSaved()
    {
        Say("SAVE dice", () => Engine!.OnDiceSaved(Time.time));
    }

    public static void MaskSaved()
    {
        Say("SAVE mask", () => Engine!.OnMaskSaved(Time.time));
    }

    /// <summary>
    /// Logs the line when the engine is running and style logging is on, then
    /// passes the action on to the engine.
    /// </summary>
    private static void Say(string line, Action action)
    {
        // Logs only when the engine is running, matching On's own check, so a stopped engine
        // writes no lines.
        if (Running && Plugin.LogStyle.Value)
        {
            Plugin.Out(line);
        }

        On(action);
    }

    public static void ArenaStarted()
    {
        On(() => Engine!.OnArenaStarted(Time.time));
    }

    public static void ArenaCleared()
    {
        On(() => Engine!.OnArenaCleared(Time.time));
    }

    /// <summary>Name of a rank, or "-" for none.</summary>
    public static string RankName(int rank) => rank < 0 ? "-" : Tuning.Ranks[rank].Name;

    /// <summary>
    /// Returns null for a null or destroyed enemy.
    /// </summary>
    private static EnemyInfo? Info(HealthManager enemy) => enemy ? EnemyRegistry.Get(enemy) : null;

    /// <summary>
    /// Produces text such as "rank=X 40/100" while a combo is running, otherwise "rank=-".
    /// </summary>
    private static string MeterText() => Engine!.Meter.InCombo
        ? $"rank={RankName(Engine.Meter.Rank)} {Engine.Meter.Fill:0}/{Engine.Meter.Size:0}"
        : "rank=-";

    /// <summary>
    /// Shared path for the event entry points: check Running, then observe and act inside Guard.
    /// </summary>
    private static void On(Action action)
    {
        if (!Running)
        {
            return;
        }

        Guard(() =>
        {
            // The hero state is refreshed before the action so the engine judges the event against
            // it.
            Observe();
            action();
        });
    }

    /// <summary>
    /// When the hero cannot be read, the engine keeps its previous observation.
    /// </summary>
    private static void Observe()
    {
        if (HeroProbe.TryRead(out var state))
        {
            Engine!.Observe(Time.time, state);
        }
    }

    /// <summary>
    /// Any exception sets stopped, so Running turns false and every later entry point returns
    /// early. The full exception is written to the error log.
    /// </summary>
    private static void Guard(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            stopped = true;
            Plugin.Log.LogError($"Style engine stopped after an error: {ex}");
        }
    }
}

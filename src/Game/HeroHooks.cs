/*
 * Turns moments in the hero's and the world's play into calls on EngineHost through Harmony
 * patches on HeroController, DamageHero, HeroNailImbuement, EventRegister, BattleScene and the
 * boss-title action. Each report runs inside HookGuard under a short name, so a throwing read is
 * caught, logged on its first error and switched off after ten. Patches that share a name, such as
 * the three pogo variants, share that count. Most patches are postfixes that report after the game
 * has acted, while prefixes read state that the patched method is about to change.
 */
using System;
using HarmonyLib;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Stylemeter.Game
{
    /// <summary>Player actions: hurt, bounces, taunts, binding.</summary>
    [HarmonyPatch]
    static class HeroHooks
    {
        /// <summary>
        /// Postfix on the overload taking DamageInfo; only the hazard type goes on to EngineHost.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.SendHeroDamagedEvent), new[] { typeof(HeroController.DamageInfo) })]
        static void AfterHeroDamaged(HeroController.DamageInfo damageInfo)
        {
            HookGuard.Run("hurt", () => EngineHost.HeroDamaged(damageInfo.hazardType));
        }

        /// <summary>
        /// All three downspike bounce lengths report the same PogoBounce and share the "pogo" error
        /// count.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.DownspikeBounce))]
        static void AfterDownspikeBounce() => HookGuard.Run("pogo", EngineHost.PogoBounce);
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.DownspikeBounceShort))]
        static void AfterDownspikeBounceShort() => HookGuard.Run("pogo", EngineHost.PogoBounce);
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.DownspikeBounceSlightlyShort))]
        static void AfterDownspikeBounceSlightlyShort() => HookGuard.Run("pogo", EngineHost.PogoBounce);

        /// <summary>
        /// Mushroom and high bounces both count as a SpringBounce.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.ShroomBounce))]
        static void AfterShroomBounce() => HookGuard.Run("spring", EngineHost.SpringBounce);
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.BounceHigh))]
        static void AfterBounceHigh() => HookGuard.Run("spring", EngineHost.SpringBounce);

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.SilkTaunted))]
        static void AfterSilkTaunted() => HookGuard.Run("taunt", EngineHost.Taunted);
        /// <summary>
        /// Harmony fills __result with the method's return value, so TauntSpent is reported only
        /// when SilkTauntEffectConsume returns true.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.SilkTauntEffectConsume))]
        static void AfterTauntConsume(bool __result)
        {
            if (__result) HookGuard.Run("taunt", EngineHost.TauntSpent);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.BindCompleted))]
        static void AfterBindCompleted() => HookGuard.Run("bind", EngineHost.BindCompleted);
    }

    [HarmonyPatch]
    static class MoveHooks
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.DoWallJump))]
        static void AfterWallJump() => HookGuard.Run("wall jump", EngineHost.WallJump);
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.DoDoubleJump))]
        static void AfterDoubleJump() => HookGuard.Run("double jump", EngineHost.DoubleJump);
        /// <summary>
        /// Runs after HeroDash, so dashingDown already says which way the dash went; dashes that
        /// are not downward report nothing.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.HeroDash))]
        static void AfterDash(HeroController __instance)
        {
            if (__instance.dashingDown)
                HookGuard.Run("down dash", EngineHost.DownDash);
        }
    }

    [HarmonyPatch]
    static class ToolHooks
    {
        /// <summary>
        /// Reference to the private willThrowTool field, built once; the null check where it is
        /// used means a missing field just stops tool reports.
        /// </summary>
        static readonly AccessTools.FieldRef<HeroController, ToolItem> WillThrowTool =
            GameField.Find<HeroController, ToolItem>("willThrowTool");

        // read before the throw, while willThrowTool is still set
        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.ThrowTool))]
        static void BeforeThrowTool(HeroController __instance, bool isAutoThrow)
        {
            HookGuard.Run("tools", () =>
            {
                var tool = WillThrowTool != null ? WillThrowTool(__instance) : null;
                // Unity's bool conversion skips both a null and a destroyed tool; isAutoThrow is
                // forwarded as ThrowTool received it.
                if (tool) EngineHost.ToolUsed(tool, isAutoThrow);
            });
        }

        // leaving the fire imbuement ends a Flintslate use
        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroNailImbuement), nameof(HeroNailImbuement.SetElement))]
        static void BeforeSetElement(HeroNailImbuement __instance, NailElements element)
        {
            HookGuard.Run("flintslate", () =>
            {
                // As a prefix this still sees the old element, so only a change from Fire to
                // another element reports an expiry; Fire to Fire does not.
                if (__instance.CurrentElement == NailElements.Fire && element != NailElements.Fire)
                    EngineHost.FlintslateExpired();
            });
        }
    }

    [HarmonyPatch]
    static class ParryHooks
    {
        /// <summary>
        /// Reference to the private evadingDidClash flag, read both before and after CheckParry.
        /// </summary>
        static readonly AccessTools.FieldRef<HeroController, bool> EvadeClashed =
            GameField.Find<HeroController, bool>("evadingDidClash");

        // the parryAttack window: the parry animation plays on after CheckParry clears the states
        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.CheckParry))]
        static void BeforeCheckParry(HeroController __instance, out ParryState __state)
        {
            var hero = __instance;
            // Harmony hands this __state to the postfix of the same call; a read that throws
            // leaves its flag false.
            __state = new ParryState
            {
                Parrying = HookGuard.Get("parry", () => hero.cState.parrying, false),
                EvadeClashed = HookGuard.Get("evade", () => EvadeClashed(hero), false),
            };
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.CheckParry))]
        static void AfterCheckParry(HeroController __instance, DamageHero damageHero, ParryState __state)
        {
            HookGuard.Run("parry", () =>
            {
                // A parry counts when CheckParry itself ends parrying while parryAttack is on:
                // parrying true before, false after, with parryAttack true, gives one Parried.
                if (__state.Parrying && !__instance.cState.parrying && __instance.cState.parryAttack)
                    EngineHost.Parried(EnemyFinder.Owner(damageHero));
            });
            HookGuard.Run("evade", () =>
            {
                // Only a rising edge counts: the clash flag false before this call and true after
                // reports one evade.
                if (!__state.EvadeClashed && EvadeClashed(__instance))
                    EngineHost.Evaded(EnemyFinder.Owner(damageHero));
            });
        }

        struct ParryState
        {
            public bool Parrying;
            public bool EvadeClashed;
        }
    }

    /// <summary>Clashes, game events, arenas and boss titles.</summary>
    [HarmonyPatch]
    static class WorldHooks
    {
        [HarmonyPrefix]
        [HarmonyPatch(typeof(DamageHero), nameof(DamageHero.NailClash))]
        static void BeforeNailClash(DamageHero __instance, string colliderTag)
        {
            // Clashes with any other collider tag are ignored.
            if (colliderTag != "Nail Attack") return;
            HookGuard.Run("deflect", () => ToolWatch.Clashed(__instance));
            // A counter is recognised by "Parry" anywhere in the clashing object's path; if that
            // read throws, the clash is reported as an ordinary one.
            bool parryCounter = HookGuard.Get("parry this", () => Describe.PathOf(__instance.gameObject).Contains("Parry"), false);
            HookGuard.Run("clash", () => EngineHost.Clash(EnemyFinder.Owner(__instance), parryCounter));
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(EventRegister), nameof(EventRegister.SendEvent), new[] { typeof(string), typeof(GameObject) })]
        static void BeforeSendEvent(string eventName)
        {
            // The null test keeps the dictionary lookup from throwing on a null key; names not in
            // GameEvents are ignored.
            if (eventName != null && GameEvents.TryGetValue(eventName, out var send))
                HookGuard.Run("game events", send);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(BattleScene), nameof(BattleScene.StartBattle))]
        static void AfterStartBattle() => HookGuard.Run("arena", EngineHost.ArenaStarted);

        [HarmonyPostfix]
        [HarmonyPatch(typeof(BattleScene), nameof(BattleScene.BattleCompleted))]
        static void AfterBattleCompleted() => HookGuard.Run("arena", EngineHost.ArenaCleared);

        // the boss titles: what names the foe
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HutongGames.PlayMaker.Actions.DisplayBossTitle), nameof(HutongGames.PlayMaker.Actions.DisplayBossTitle.OnEnter))]
        static void AfterBossTitle(HutongGames.PlayMaker.Actions.DisplayBossTitle __instance)
        {
            HookGuard.Run("boss title", () => MarkBoss(__instance));
        }

        /// <summary>
        /// Looks for a HealthManager above the title's owner first, then below it; with no owner or
        /// none found, no boss is marked.
        /// </summary>
        static void MarkBoss(HutongGames.PlayMaker.Actions.DisplayBossTitle title)
        {
            var owner = title.Owner;
            if (!owner) return;
            var hm = owner.GetComponentInParent<HealthManager>();
            if (!hm) hm = owner.GetComponentInChildren<HealthManager>();
            if (hm) EngineHost.BossTitle(hm, BossKey(title.bossTitle?.Value, hm));
        }

        // a boss whose arrival title depends on a defeat flag
        static string BossKey(string title, HealthManager hm)
        {
            var pd = PlayerData.instance;
            // Without PlayerData, or with an empty or null title, the title passes through as the
            // key.
            if (pd == null || string.IsNullOrEmpty(title)) return title;
            // Before defeatedLace1 is set LACE becomes LACE_1, after it LACE_2.
            if (title == "LACE")
                return pd.defeatedLace1 ? "LACE_2" : "LACE_1";
            // The void test comes first, so a void Mossbone Mother keys as MOSSBONE_MOTHER_VOID
            // even after defeatedMossMother is set.
            if (title == "MOSSBONE_MOTHER" && IsVoid(hm))
                return "MOSSBONE_MOTHER_VOID";
            if (title == "MOSSBONE_MOTHER" && pd.defeatedMossMother)
                return "MOSSBONE_MOTHER_2";
            return title;
        }

        static bool IsVoid(HealthManager hm)
        {
            var black = hm.GetComponent<BlackThreadState>();
            // && binds tighter than ||: a black-threaded component, or Void or Abyss in the
            // object's name, marks it void.
            return black && black.IsBlackThreaded || hm.name.Contains("Void") || hm.name.Contains("Abyss");
        }

        /// <summary>
        /// Event names mapped straight to EngineHost methods, looked up by BeforeSendEvent.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, System.Action> GameEvents =
            new System.Collections.Generic.Dictionary<string, System.Action>
            {
                ["STARTED BIND"] = EngineHost.BindStarted,
                ["RESERVE BIND USED"] = EngineHost.ReserveBind,
                ["BROLLY START"] = EngineHost.GlideStarted,
                ["BROLLY END"] = EngineHost.GlideEnded,
                ["BOSS DEATH"] = EngineHost.BossDeath,
            };
    }
}

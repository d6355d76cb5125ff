/*
 * Harmony patches that read the base game around its own damage, attack, refill, theft, tink and
 * ring methods, and report what they see to EngineHost, HeroWatch or ToolWatch. Where a result
 * depends on a before/after comparison, the prefix stores a snapshot in __state, which Harmony
 * hands to the postfix of the same patch, and the postfix compares it with the state after the
 * game has acted. DefenseHooks also shares takeDamageFrame and attacker between the TakeDamage
 * patches and the bell check, so a bell check made from inside TakeDamage can be tied to the hit
 * that caused it. Each read or report runs through HookGuard under a short label.
 */
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace Stylemeter.Game
{
    /// <summary>
    /// The game's own decision points, read before or after the base game acts on
    /// them. Everything here keeps the mod advisory: no prefix sets __runOriginal
    /// to false and no signature is altered, so the game's result is never changed.
    /// </summary>
    [HarmonyPatch]
    internal static class DefenseHooks
    {
        /// <summary>
        /// Reads the hero's private dice shield counter. A count that is positive before TakeDamage
        /// and zero after it is how a dice-absorbed hit is recognised.
        /// </summary>
        private static readonly AccessTools.FieldRef<HeroController, int> DiceHits =
            GameField.Find<HeroController, int>("luckyDiceShieldedHits");

        // TakeDamage runs, finds the attacker, and hands its hazard to the bell
        // check within the same frame.
        private static int takeDamageFrame = -1;

        /// <summary>
        /// Set on each TakeDamage call and not cleared afterwards, so LastAttacker still returns
        /// the last hit's source after the frame has ended.
        /// </summary>
        private static GameObject attacker;
        public static GameObject LastAttacker => attacker;

        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.TakeDamage))]
        private static void BeforeTakeDamage(HeroController __instance,
            GameObject go, int damageAmount, GlobalEnums.HazardType hazardType, out int __state)
        {
            // Stamps the current frame so AfterBellCheck can tell that a bell check happened
            // during this TakeDamage call. The postfix puts it back to -1.
            takeDamageFrame = Time.frameCount;
            attacker = go;
            var hero = __instance;
            // Snapshot of the shield counter before the game consumes it, with 0 as the default. A
            // 0 snapshot can never count as a save in the postfix.
            __state = HookGuard.Get("dice", () => DiceHits(hero), 0);
            // HeroWatch sees the raw hit before the game decides what the hit does.
            HookGuard.Run("dart", () => HeroWatch.Touched(go, hazardType, damageAmount));
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.TakeDamage))]
        private static void AfterTakeDamage(HeroController __instance,
            GlobalEnums.HazardType hazardType, int __state)
        {
            // Cleared first, so a bell check later in the same frame but outside TakeDamage needs
            // sendEvent to count.
            takeDamageFrame = -1;
            HookGuard.Run("dice", () =>
            {
                ToolItem dice = GlobalSettings.Gameplay.LuckyDiceTool;
                // Example: a snapshot of 1 and a counter now at 0, from an ENEMY hazard with the
                // dice equipped, reports DiceSaved. A snapshot of 0, or a counter still above 0,
                // reports nothing.
                if (__state > 0 && DiceHits(__instance) == 0
                    && hazardType == GlobalEnums.HazardType.ENEMY
                    && dice && dice.IsEquipped)
                    EngineHost.DiceSaved();
            });
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.WillDoBellBindHit),
            typeof(bool))]
        private static void AfterBellCheck(bool sendEvent, bool __result)
        {
            // A positive result counts either when the game sends the event itself or when the
            // check runs inside this frame's TakeDamage. The Unity bool test on attacker passes
            // null as the owner if that object has been destroyed.
            if (__result && (sendEvent || takeDamageFrame == Time.frameCount))
                HookGuard.Run("bell", () => EngineHost.BellBlocked(attacker
                    ? EnemyFinder.Owner(attacker.transform) : null));
        }

        /// <summary>
        /// Predicts, before health is taken, a lethal hit the Fractured Mask could absorb: no blue
        /// health, a positive amount, health going to 0 or below, and the mask equipped with
        /// charges left. Example: health 2 and amount 3 give -1, so the prediction is true.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.TakeHealth),
            typeof(int), typeof(bool), typeof(bool))]
        private static void BeforeTakeHealth(PlayerData __instance, int amount, out bool __state)
        {
            var pd = __instance;
            __state = HookGuard.Get("mask", () =>
            {
                ToolItem fm = GlobalSettings.Gameplay.FracturedMaskTool;
                return pd.healthBlue <= 0
                    && amount > 0
                    && pd.health - amount <= 0
                    && fm && fm.IsEquipped
                    && fm.SavedData.AmountLeft > 0;
            }, false);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.TakeHealth),
            typeof(int), typeof(bool), typeof(bool))]
        private static void AfterTakeHealth(PlayerData __instance, bool __state)
        {
            // The mask counts only if the prediction held and the hero is still alive afterwards,
            // i.e. health is above 0.
            if (!__state || __instance.health <= 0) return;
            HookGuard.Run("mask", () =>
            {
                ToolItem fm = GlobalSettings.Gameplay.FracturedMaskTool;
                // The mask's charges being at 0 or below after the hit is taken as the charge
                // having been spent on the save.
                if (fm && fm.SavedData.AmountLeft <= 0)
                    EngineHost.MaskSaved();
            });
        }
    }

    /// <summary>The nail's own entry into its wall attack, read around the base game.</summary>
    [HarmonyPatch]
    internal static class WallAttackHooks
    {
        /// <summary>
        /// Reads the hero's private slash component, so the postfix can hand over the slash that
        /// Attack has just set up.
        /// </summary>
        private static readonly AccessTools.FieldRef<HeroController, NailSlash> CurrentSlash =
            GameField.Find<HeroController, NailSlash>("_slashComponent");

        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.Attack))]
        private static void BeforeAttack(HeroController __instance,
            GlobalEnums.AttackDirection attackDir, out bool __state)
        {
            var hc = __instance;
            // Only a normal-direction attack made while wall sliding or wall scrambling, with the
            // Toolmaster Crest equipped, is flagged. Every other direction gives false.
            __state = HookGuard.Get("blueprint", () => attackDir switch
            {
                GlobalEnums.AttackDirection.normal =>
                    (hc.cState.wallSliding || hc.cState.wallScrambling)
                    && GlobalSettings.Gameplay.ToolmasterCrest.IsEquipped,
                _ => false,
            }, false);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroController), nameof(HeroController.Attack))]
        private static void AfterAttack(HeroController __instance, bool __state)
        {
            if (!__state) return;
            var hc = __instance;
            // Runs after Attack has finished, so CurrentSlash returns the slash from this attack,
            // stamped with Time.time.
            HookGuard.Run("blueprint", () =>
                HeroWatch.WallAttack(CurrentSlash(hc), Time.time));
        }
    }

    /// <summary>
    /// Tool charges read around a shell-shard refill: the gain is the equipped
    /// charge total after it minus the total before it.
    /// </summary>
    [HarmonyPatch]
    internal static class CraftHooks
    {
        /// <summary>
        /// Sums AmountLeft over the tools equipped for the current crest. It gives 0 when there is
        /// no PlayerData or no list, and skips destroyed entries.
        /// </summary>
        private static int EquippedCharges()
        {
            var pd = PlayerData.instance;
            var items = pd == null ? null
                : ToolItemManager.GetEquippedToolsForCrest(pd.CurrentCrestID);
            int total = 0;
            if (items != null)
                foreach (var it in items)
                    if (it) total += it.SavedData.AmountLeft;
            return total;
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(ToolItemManager), nameof(ToolItemManager.TryReplenishTools))]
        private static void BeforeReplenish(out int __state)
        {
            // Charge total before the refill, with 0 as the default.
            __state = HookGuard.Get("restock", EquippedCharges, 0);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(ToolItemManager), nameof(ToolItemManager.TryReplenishTools))]
        private static void AfterReplenish(bool doReplenish,
            ToolItemManager.ReplenishMethod method, bool __result, int __state)
        {
            // Only a shell-shard refill that was actually performed and returned true is examined.
            if (!doReplenish || method != ToolItemManager.ReplenishMethod.SHELL_SHARD
                || !__result) return;
            int before = __state;
            HookGuard.Run("restock", () =>
            {
                // Example: 5 charges before and 8 after gives a gain of 3. A gain of 0 or less is
                // not reported.
                int gained = EquippedCharges() - before;
                if (gained > 0) EngineHost.Restocked(gained);
            });
        }
    }

    /// <summary>
    /// Currency stolen from an enemy, read once the game itself has settled the theft.
    /// </summary>
    [HarmonyPatch]
    internal static class StealHooks
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.StealCurrency))]
        private static void AfterSteal(HealthManager __instance,
            ref int stolenGeo, ref int flingGeo)
        {
            // Read in a postfix, so the ref values are whatever the game left in them. Stolen and
            // flung amounts are summed.
            int rosaries = stolenGeo + flingGeo;
            var enemy = __instance;
            if (rosaries <= 0) return;
            HookGuard.Run("pickpocket", () => EngineHost.Pickpocket(enemy, rosaries));
        }
    }

    /// <summary>Spike tinks the game fires while the nail is pogoing off them.</summary>
    [HarmonyPatch]
    internal static class TinkHooks
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(TinkEffect), nameof(TinkEffect.Hit))]
        private static void AfterTinkHit(TinkEffect __instance, HitInstance damageInstance)
        {
            HookGuard.Run("spike pogo", () =>
            {
                var hero = HeroController.instance;
                // Requires a live hero in a down attack and a hit that is nail damage.
                if (!hero || !hero.cState.downAttacking
                    || !damageInstance.IsNailDamage) return;
                var self = __instance.GetComponent<DamageHero>();
                // Only tinks from objects whose DamageHero hazard is SPIKES or TERRAIN_THORNS
                // count, so other tinks during a down attack are ignored.
                if (self && (self.hazardType == GlobalEnums.HazardType.SPIKES
                    || self.hazardType == GlobalEnums.HazardType.TERRAIN_THORNS))
                    EngineHost.SpikeTink();
            });
        }
    }

    /// <summary>Playground Rings, read as they are thrown and as they hit terrain.</summary>
    [HarmonyPatch]
    internal static class RingHooks
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(ToolRing), nameof(ToolRing.OnCollisionEnter2D))]
        private static void AfterRingCollision(ToolRing __instance, Collision2D collision)
        {
            // The collision goes to ToolWatch, which remembers rings that struck a wall.
            HookGuard.Run("trick shot", () => ToolWatch.RingTouchedTerrain(__instance, collision));
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(ToolRing), nameof(ToolRing.OnEnable))]
        private static void AfterRingEnable(ToolRing __instance)
        {
            // Each enable is treated as a new throw and clears that ring's bounce memory, so a
            // re-enabled ring starts out unbounced.
            HookGuard.Run("trick shot", () => ToolWatch.RingThrown(__instance));
        }
    }
}

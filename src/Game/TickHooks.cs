/*
 * Brackets ApplyTagDamage and ApplyExtraDamage with prefix and postfix so the outermost
 * damage-over-time call of a frame records its target and DeathCause, and reports hero damage with
 * an element to EngineHost. HitHooks asks CauseOf when an enemy dies with no pending hit; a death
 * inside one of these calls gets the recorded cause.
 */
using HarmonyLib;
using UnityEngine;
using Stylemeter.Core;

namespace Stylemeter.Game
{
    /// <summary>Damage over time: tag ticks and extra damage. No HitInstance behind a tag.</summary>
    [HarmonyPatch]
    static class TickHooks
    {
        static HealthManager target;
        static DeathCause cause;
        static int frame = -1;
        static int depth;

        [HarmonyPrefix]
        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.ApplyTagDamage))]
        static void BeforeTag(HealthManager __instance, DamageTag.DamageTagInstance damageTagInstance)
        {
            HookGuard.Run("damage ticks", () => Enter(__instance, damageTagInstance.isHeroDamage, ElementOf(damageTagInstance)));
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.ApplyTagDamage))]
        static void AfterTag()
        {
            HookGuard.Run("damage ticks", Exit);
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.ApplyExtraDamage),
            new[] { typeof(HitInstance) })]
        static void BeforeExtra(HealthManager __instance, HitInstance hitInstance)
        {
            HookGuard.Run("damage ticks", () => Enter(__instance, hitInstance.IsHeroDamage, EngineHost.ElementOf(hitInstance)));
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.ApplyExtraDamage),
            new[] { typeof(HitInstance) })]
        static void AfterExtra()
        {
            HookGuard.Run("damage ticks", Exit);
        }

        public static DeathCause CauseOf(HealthManager hm, AttackTypes attackType, NailElements nailElement)
        {
            // Matches only while a bracket is open on this target this frame, since Exit clears
            // target; otherwise the cause comes from the nail element and attack type.
            if (hm == target && frame == Time.frameCount) return cause;
            return new DeathCause { Element = EngineHost.ElementOf(nailElement, attackType) };
        }

        static Element ElementOf(DamageTag.DamageTagInstance tag)
            => tag.specialDamageType == DamageTag.SpecialDamageTypes.Lightning
                ? Element.Lightning : EngineHost.ElementOf(tag.nailElements, AttackTypes.Generic);

        static void Enter(HealthManager hm, bool byHornet, Element element)
        {
            // A new frame resets depth, so an Exit missed in an earlier frame can't leave it stuck
            // above zero.
            if (frame != Time.frameCount) depth = 0;
            frame = Time.frameCount;
            // Nested calls only raise depth; the outer call's target and cause stand.
            if (depth++ > 0) return;
            target = hm;
            cause = new DeathCause { ByHornet = byHornet, Element = element };
            // A tick is reported only when it is the hero's and has an element.
            if (byHornet && element != Element.None)
                EngineHost.TickDamage(hm, element);
        }

        static void Exit()
        {
            if (--depth > 0) return;
            depth = 0;
            target = null;
        }
    }
}

/*
 * Reports enemy wounds and deaths by watching HP around HealthManager.Hit and Die. The Hit prefix
 * pushes a PendingHit holding the HP before and a HitContext; the Hit postfix pops it and reports
 * only if HP dropped. When Die runs inside a Hit, its prefix reports that pending hit as a kill
 * and marks it Sent, so the postfix pop does not report it twice; a death with no matching pending
 * hit is reported with a cause from TickHooks.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace Stylemeter.Game
{
    /// <summary>Hits and deaths. A hurt enemy's HP is observed, not modelled.</summary>
    [HarmonyPatch]
    static class HitHooks
    {
        sealed class PendingHit
        {
            public HealthManager Target;
            public HitInstance Hit;
            public int HpBefore;
            public int Frame;
            public bool Sent;
            public HitContext Context;
        }

        // Stacked, not saved one at a time: a pogo can arc back into its target mid-hit.
        static readonly Stack<PendingHit> Pending = new Stack<PendingHit>();

        [HarmonyPrefix]
        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.Hit))]
        static void BeforeHit(HealthManager __instance, HitInstance hitInstance)
        {
            HookGuard.Run("hits", () =>
            {
                while (Pending.Count > 0 && Pending.Peek().Frame != Time.frameCount) Pending.Pop();
                Pending.Push(new PendingHit
                {
                    Target = __instance,
                    Hit = hitInstance,
                    HpBefore = __instance.hp,
                    Frame = Time.frameCount,
                    Context = HookGuard.Get("hit context", () => HitContext.Read(__instance, hitInstance), default(HitContext)),
                });
            });
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.Hit))]
        static void AfterHit(HealthManager __instance)
        {
            HookGuard.Run("hits", () => SendWound(__instance));
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(HealthManager), nameof(HealthManager.Die),
            new[] { typeof(float?), typeof(AttackTypes), typeof(NailElements), typeof(GameObject), typeof(bool), typeof(float), typeof(bool), typeof(bool) })]
        static void BeforeDie(HealthManager __instance, AttackTypes attackType, NailElements nailElement)
        {
            HookGuard.Run("deaths", () => SendDeath(__instance, attackType, nailElement));
        }

        static void SendWound(HealthManager hm)
        {
            if (Pending.Count == 0) return;
            var pending = Pending.Pop();
            // The entry is popped even when skipped: already sent as a kill, a different target,
            // or no HP lost (HpBefore 20, hp 20) reports nothing.
            if (pending.Sent || pending.Target != hm || hm.hp >= pending.HpBefore) return;
            if (pending.Hit.IsHeroDamage)
                EngineHost.Hit(hm, pending.Hit, pending.HpBefore, hm.hp, false, pending.Context);
            else
                EngineHost.WorldHit(hm, pending.Hit, false);
        }

        static void SendDeath(HealthManager hm, AttackTypes attackType, NailElements nailElement)
        {
            // An enemy already dead is not reported again.
            if (hm.GetIsDead()) return;
            // Peeked, not popped, because the Hit postfix still pops this entry.
            var pending = Pending.Count > 0 ? Pending.Peek() : null;
            if (pending != null && !pending.Sent && pending.Target == hm)
            {
                pending.Sent = true;
                if (pending.Hit.IsHeroDamage)
                    EngineHost.Hit(hm, pending.Hit, pending.HpBefore, hm.hp, true, pending.Context);
                else
                    EngineHost.WorldHit(hm, pending.Hit, true);
            }
            else
            {
                EngineHost.EnemyDied(hm, TickHooks.CauseOf(hm, attackType, nailElement));
            }
        }
    }
}

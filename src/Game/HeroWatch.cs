using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using Stylemeter.Core;

namespace Stylemeter.Game
{
    /// <summary>Remembers hero state between hits: charges, dashes, dives, wall attacks.</summary>
    static class HeroWatch
    {
        const float ChargeReleaseWindow = 1f;         // a charge lands inside this long after release
        const float DiveMinHeight = 4f;               // a fall shorter than this is not a dive
        const float DiveRange = 3f;
        const float WallAttackWindow = 0.5f;

        static readonly AccessTools.FieldRef<HeroController, float> NailChargeTimer =
            GameField.Find<HeroController, float>("nailChargeTimer");

        static HeroController hero;
        static Transform dartDamager;
        static bool charging;
        /// <summary>
        /// Release starts at negative infinity, so no charge counts as just released before the
        /// first one ends.
        /// </summary>
        static float chargeHeld, chargeReleasedAt = float.NegativeInfinity;

        static readonly Dictionary<HealthManager, int> Dodged = new Dictionary<HealthManager, int>();
        static bool darting;
        static int dartId;

        static string bindState;
        static float diveTopY = float.NaN;
        static bool diveReady;

        static float wallAttackAt = float.NegativeInfinity;
        static GameObject wallSlash;

        /// <summary>Once per frame, while playing.</summary>
        public static void Tick(HeroController hc, float now)
        {
            if (!hc) return;
            // A new controller means the dart damager must be found again. Dodges keyed to the old
            // scene's foes are dropped.
            if (hc != hero)
            {
                hero = hc;
                dartDamager = hc.transform.Find("Special Attacks/Silk Charge Damager");
                Dodged.Clear();
            }
            TickCharge(hc, now);
            // This local shadows the static field, so the static is named in full on the next two
            // lines. Each off-to-on edge starts a new dart id.
            bool darting = dartDamager && dartDamager.gameObject.activeInHierarchy;
            if (darting && !HeroWatch.darting) dartId++;
            HeroWatch.darting = darting;
            TickBind(hc);
        }

        static void TickCharge(HeroController hc, float now)
        {
            if (hc.cState.nailCharging)
            {
                charging = true;
                // If the field is not found, the held time reads 0.
                chargeHeld = NailChargeTimer != null ? NailChargeTimer(hc) : 0f;
            }
            else if (charging)
            {
                charging = false;
                // Only the falling edge stamps the time. Held 0.8 s and released at 10.0, a hit at
                // 10.7 reads 0.8, and one at 11.2 reads 0. The held value is not cleared, so every
                // read in the window returns it.
                chargeReleasedAt = now;
            }
        }

        /// <summary>How long the releasing charge had been held, if it just let go.</summary>
        public static float ChargeHeldFor(float now)
            => now - chargeReleasedAt <= ChargeReleaseWindow ? chargeHeld : 0f;

        // -- Wall attack ------------------------------------------------------

        public static void WallAttack(NailSlash slash, float now)
        {
            wallSlash = slash ? slash.gameObject : null;
            wallAttackAt = now;
        }

        /// <summary>
        /// The source counts if it is the wall slash itself or a child of it, within 0.5 s of the
        /// attack.
        /// </summary>
        public static bool FromWall(GameObject source, float now)
            => source && wallSlash && now - wallAttackAt <= WallAttackWindow
               && (source == wallSlash || source.transform.IsChildOf(wallSlash.transform));

        // -- Silk Dart dodges --------------------------------------------------

        public static void Touched(GameObject attack, GlobalEnums.HazardType hazard, int damage)
        {
            // Only damaging contacts during a dart are recorded, and only enemy and explosion
            // contacts are traced to an enemy.
            if (!darting || !attack || damage <= 0 || attack.layer == 11) return;
            switch (hazard)
            {
                case GlobalEnums.HazardType.ENEMY:
                case GlobalEnums.HazardType.EXPLOSION:
                    var hm = EnemyFinder.Owner(attack.transform);
                    // Storing the dart id means a later dart makes this entry stale instead of
                    // needing removal.
                    if (hm) Dodged[hm] = dartId;
                    break;
            }
        }

        /// <summary>
        /// The dodge holds until the next dart begins, even after this one has ended.
        /// </summary>
        public static bool DartedThrough(HealthManager enemy)
            => enemy && Dodged.TryGetValue(enemy, out int id) && id == dartId;

        // -- Bind dives --------------------------------------------------------

        static void TickBind(HeroController hc)
        {
            var fsm = hc.spellControl;
            var state = fsm ? fsm.ActiveStateName : null;
            // Only state changes are acted on, so staying in one state never resets the dive.
            if (state == bindState) return;
            bindState = state;
            float y = hc.transform.position.y;
            // NaN means no fall is in progress, so an impact without a preceding fall does
            // nothing.
            if (state == "Shaman Fall")
            {
                diveTopY = y;
                diveReady = false;
            }
            else if ((state == "Shaman Impact" || state == "Bind Ground") && !float.IsNaN(diveTopY))
            {
                // A fall from y 10 to 5 drops 5, which is at least 4. The dive is ready only if
                // the nearest enemy is also within 3.
                diveReady = diveTopY - y >= DiveMinHeight && EngineHost.NearestEnemyDistance() <= DiveRange;
                diveTopY = float.NaN;
            }
        }

        /// <summary>True once, after the hero binds on top of a foe from a dive.</summary>
        public static bool TakeDive()
        {
            // Reading consumes the dive, so one dive scores once.
            bool dive = diveReady;
            diveReady = false;
            return dive;
        }

        public static void BindStarted()
        {
            // A new bind cancels any dive not yet taken.
            diveReady = false;
            diveTopY = float.NaN;
        }

        /// <summary>A new scene brings new enemies and a dead hero controller.</summary>
        public static void Clear()
        {
            // The hero reference is kept, so the dart damager is only looked up again when the
            // controller instance changes.
            Dodged.Clear();
            charging = false;
            diveReady = false;
            diveTopY = float.NaN;
            wallSlash = null;
        }
    }
}

/*
 * Works out, for one hero hit, whether it got through a directional guard, struck an unguarded
 * side, or was a nail swing from behind. Read turns the hit into a cardinal direction relative to
 * the foe, asks the HealthManager whether that direction blocks, then tries movement components in
 * turn to learn which way the foe faces. Hits not by the hero leave every field false.
 */
using HarmonyLib;
using UnityEngine;
using Stylemeter.Core;

namespace Stylemeter.Game
{
    /// <summary>How damage was applied; read once in HealthManager.Hit before anything is invulnerable.</summary>
    struct HitContext
    {
        public bool Pierced;   // the foe was invulnerable, but not from here
        public bool Flanked;   // the hit touched the foe's body, not its guard
        public bool Backstab;  // a nail swing from behind

        public static HitContext Read(HealthManager hm, HitInstance hit)
        {
            var ctx = new HitContext();
            if (!hit.IsHeroDamage) return ctx;

            var direction = hit.GetActualDirection(hm.transform);
            var cardinal = DirectionUtils.GetCardinalDirection(direction);
            // Mask clearing the value 4 from SpecialType, to ask whether the hit would be blocked
            // without it.
            const SpecialTypes withoutFlag = unchecked((SpecialTypes)~4);

            if (hm.IsInvincible)
            {
                bool blocked = hm.IsBlockingByDirection(cardinal, hit.AttackType, hit.SpecialType);
                bool blockedWithoutFlag = hm.IsBlockingByDirection(cardinal, hit.AttackType, hit.SpecialType & withoutFlag);
                // Blocked without that flag but not with it, so the flag carried the hit through.
                ctx.Pierced = blockedWithoutFlag && !blocked;
                // The foe guards some direction, yet this one isn't blocked even without the flag.
                ctx.Flanked = hm.InvincibleFromDirection != 0 && !blockedWithoutFlag;
            }

            if (hit.IsNailDamage && (cardinal == 0 || cardinal == 2)
                && TryFacingRight(hm, out bool right))
            {
                // Along cardinal 0 a foe facing right is struck from behind; along 2, a foe facing
                // left.
                ctx.Backstab = cardinal == 0 ? right : !right;
            }
            return ctx;
        }

        static readonly AccessTools.FieldRef<Walker, float> WalkerRight =
            GameField.Find<Walker, float>("rightScale");
        static readonly AccessTools.FieldRef<Crawler, bool> CrawlerFacesRight =
            GameField.Find<Crawler, bool>("spriteFacesRight");

        /// <summary>
        /// Walker, WalkerV2, Climber, then Crawler: the first present component decides, a type
        /// whose field reference is missing is passed over, and with none there is no backstab.
        /// </summary>
        static bool TryFacingRight(HealthManager hm, out bool right)
        {
            right = false;
            float scale = hm.transform.localScale.x;

            var walker = hm.GetComponent<Walker>();
            if (walker && WalkerRight != null)
            {
                // A zero product counts as right; scale -1 with rightScale -1 gives 1, facing
                // right.
                right = scale * WalkerRight(walker) >= 0f;
                return true;
            }
            var walkerV2 = hm.GetComponent<WalkerV2>();
            if (walkerV2)
            {
                right = Mathf.Sign(scale) * walkerV2.RightDirection > 0f;
                return true;
            }
            var climber = hm.GetComponent<Climber>();
            if (climber)
            {
                right = climber.IsFacingRight;
                return true;
            }
            var crawler = hm.GetComponent<Crawler>();
            if (crawler && CrawlerFacesRight != null)
            {
                right = Mathf.Sign(scale) * (CrawlerFacesRight(crawler) ? 1f : -1f) > 0f;
                return true;
            }
            return false;
        }
    }
}

using System.Collections.Generic;
using HarmonyLib;
using HutongGames.PlayMaker.Actions;
using Stylemeter.Core;
using UnityEngine;

namespace Stylemeter.Game {
    // One EnemyInfo per enemy instance, built the first time it is asked for.
    static class EnemyRegistry {
        /// <summary>
        /// Either FieldRef may be null, in which case MaxHp is 0 and the size check is skipped.
        /// </summary>
        static readonly AccessTools.FieldRef<HealthManager, int> InitHp = GameField.Find<HealthManager, int>("initHp");
        static readonly AccessTools.FieldRef<HealthManager, HealthManager.EnemySize> SizeOf =
            GameField.Find<HealthManager, HealthManager.EnemySize>("enemySize");

        /// <summary>
        /// Keyed by instance ID. Entries stay until Clear.
        /// </summary>
        static readonly Dictionary<int, EnemyInfo> Known = new Dictionary<int, EnemyInfo>();
        static readonly Dictionary<int, BlackThreadState> Threads = new Dictionary<int, BlackThreadState>();
        static readonly Dictionary<int, string> Bosses = new Dictionary<int, string>();

        public static EnemyInfo Get(HealthManager hm) {
            var id = hm.GetInstanceID();
            if (!Known.TryGetValue(id, out var info)) {
                var body = hm.GetComponent<Rigidbody2D>();
                // Large means the game's Large size or 100 or more max hp. Flying means a dynamic
                // body with zero gravity.
                var hp = InitHp != null ? InitHp(hm) : 0;
                info = new EnemyInfo {
                    Id = id,
                    Name = hm.name,
                    MaxHp = hp,
                    Large = (SizeOf != null && SizeOf(hm) == HealthManager.EnemySize.Large) || hp >= 100,
                    Flying = body && body.bodyType == RigidbodyType2D.Dynamic && body.gravityScale == 0,
                    Species = Species.Key(Describe.JournalName(hm)),
                };
                Known[id] = info;
                // The component is cached even when missing, so Threads has an entry for every
                // known ID.
                Threads[id] = hm.GetComponent<BlackThreadState>();
            }
            // Boss and black-thread flags are refreshed on every call, because MarkBoss or the
            // thread state can change after the info is built.
            info.IsBoss = Bosses.TryGetValue(id, out var boss);
            info.BossKey = boss;
            var thread = Threads[id];
            info.BlackThreaded = thread && thread.IsBlackThreaded;
            return info;
        }

        public static void MarkBoss(HealthManager hm, string key) {
            var id = hm.GetInstanceID();
            // A null key is stored as "" so the lookup in Get still finds the boss.
            Bosses[id] = key ?? "";
            if (Known.TryGetValue(id, out var info)) { info.IsBoss = true; info.BossKey = key; }
        }

        public static void Clear() { Known.Clear(); Threads.Clear(); Bosses.Clear(); }
    }
}

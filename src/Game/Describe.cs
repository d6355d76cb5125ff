using HarmonyLib;
using UnityEngine;

namespace Stylemeter.Game {
    static class Describe {
        /// <summary>
        /// Full hierarchy path, root first, for example "Arena/Worm/Spit". Gives "-" for a missing
        /// or destroyed object.
        /// </summary>
        public static string PathOf(GameObject go) {
            if (!go) return "-";
            var name = go.name;
            for (var t = go.transform.parent; t; t = t.parent)
                name = t.name + "/" + name;
            return name;
        }

        // The name of the journal record the game keeps for this enemy, used as the key for its type.
        public static string JournalName(HealthManager hm) {
            var effects = hm ? hm.GetComponent<EnemyDeathEffects>() : null;
            if (!effects) return "-";
            // journalRecord is read by reflection. The result is "-" when there is no
            // EnemyDeathEffects or no record.
            var record = Traverse.Create(effects).Field("journalRecord").GetValue<EnemyJournalRecord>();
            return record ? record.name : "-";
        }

        /// <summary>
        /// hm must not be null, since hm.name is read directly.
        /// </summary>
        public static string Enemy(HealthManager hm) {
            var t = Traverse.Create(hm);
            return $"{hm.name} journal={JournalName(hm)} hp={hm.hp}/{t.Field("initHp").GetValue<int>()} " +
                   $"type={hm.EnemyType} size={t.Field("enemySize").GetValue()} " +
                   $"pos=({hm.transform.position.x:0.0},{hm.transform.position.y:0.0})";
        }
    }
}

using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Stylemeter.Game {
    // Finds the enemy an attack belongs to: its parent HealthManager, else the enemy whose name shares
    // the most words with the attack's path, else the nearest enemy.
    static class EnemyFinder {
        const int MinSharedWords = 2;
        const float NearbyDistance = 10;
        static readonly Regex Brackets = new Regex(@"\(.*?\)");
        static readonly char[] Separators = { ' ', '/' };

        public static HealthManager Owner(Component attack) {
            if (!attack) return null;
            var up = attack.GetComponentInParent<HealthManager>();
            if (up) return up;

            // Bracketed parts such as "(Clone)" are dropped, then the name is split on spaces and
            // slashes.
            var path = Words(Describe.PathOf(attack.gameObject));
            var at = attack.transform.position;
            HealthManager byName = null, nearest = null;
            int best = 0; var bestDist = float.MaxValue;
            var nearestDist = NearbyDistance * NearbyDistance;

            foreach (var hm in HealthManager.EnumerateActiveEnemies()) {
                if (!hm) continue;
                var dist = (hm.transform.position - at).sqrMagnitude;
                var shared = Shared(path, Words(hm.name));
                // A tie on the shared-word count goes to the closer enemy. An enemy that shares no
                // words is never picked by name.
                if (shared > best || (shared > 0 && shared == best && dist < bestDist)) {
                    byName = hm; best = shared; bestDist = dist;
                }

                // Distances are squared, so only enemies within 10 units count as nearest.
                if (dist < nearestDist) { nearest = hm; nearestDist = dist; }
            }

            // A single shared word is not enough. Null when fewer than two words match and no
            // enemy is within range.
            return best >= MinSharedWords ? byName : nearest;
        }

        static string[] Words(string name) =>
            Brackets.Replace(name, "").Split(Separators, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Repeated words in a each count, so "Worm Worm" against "Worm" gives 2.
        /// </summary>
        static int Shared(string[] a, string[] b) {
            int shared = 0;
            foreach (var word in a)
                if (Array.IndexOf(b, word) >= 0) shared++;
            return shared;
        }
    }
}

/*
 * Answers questions about a damage source's thrown tool by reading the game's private fields or by
 * tracking state across frames. Ring collisions and enables fill BouncedRings, and Clashed fills
 * Deflected and lastLooseClash. For the saw, ToolThrown records the throw time, and Tick must then
 * be called every frame to find the saw clone and follow its height. The query methods all walk
 * from a source GameObject up to the tool it belongs to. Clear empties the three tracked
 * collections but leaves the throw and clash times and the cached clone names.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace Stylemeter.Game
{
    /// <summary>
    /// Thrown tools the game gives no hook of their own: the Cogwork Saw is
    /// watched by name, and a climb is judged off height gained within a second.
    /// The fields below are the game's own members.
    /// </summary>
    internal static class ToolWatch
    {
        /// <summary>
        /// Private fields of the game's boomerang and fireball, read through field refs.
        /// </summary>
        private static readonly AccessTools.FieldRef<ToolBoomerang, float> BoomerangElapsed =
            GameField.Find<ToolBoomerang, float>("elapsedTime");
        private static readonly AccessTools.FieldRef<ToolBoomerang, float> BoomerangDuration =
            GameField.Find<ToolBoomerang, float>("flyOutCurveDuration");
        private static readonly AccessTools.FieldRef<ToolBoomerang, float> BoomerangReturnPoint =
            GameField.Find<ToolBoomerang, float>("flyOutReturnPoint");
        private static readonly AccessTools.FieldRef<ToolBoomerang, bool> BoomerangNailHit =
            GameField.Find<ToolBoomerang, bool>("wasNailHit");
        private static readonly AccessTools.FieldRef<FireballProjectile, bool> FireballWasHit =
            GameField.Find<FireballProjectile, bool>("wasHit");

        /// <summary>
        /// Given the triggering collider, is this leg the boomerang's return? The
        /// game's own two flags, nothing remembered: "Translating" past the outbound
        /// curve's return point is the way home, "Body" is dead air nothing caught.
        /// </summary>
        public static bool OnReturnLeg(GameObject source)
        {
            // The source may be a child collider, so the search walks up through the parents to
            // find the boomerang.
            var boomerang = source ? source.GetComponentInParent<ToolBoomerang>() : null;
            if (!boomerang) return false;
            // currentState is read by reflection and compared by its string name.
            string state = Traverse.Create(boomerang).Field("currentState")
                .GetValue()?.ToString();
            // Example: elapsed 0.6 over a duration of 1 gives 0.6, which at a return point of 0.5
            // means the boomerang is heading home.
            if (state == "Translating")
                return BoomerangElapsed(boomerang) / BoomerangDuration(boomerang) >= BoomerangReturnPoint(boomerang);
            return state == "Body" && !BoomerangNailHit(boomerang);
        }

        // ---- ring trick shots ----------------------------------------------
        // A ring that hit a wall is remembered by instance until it is thrown again.
        private const float WallNormal = 0.7f;
        /// <summary>
        /// Rings are keyed by instance ID, so repeated wall hits are stored once.
        /// </summary>
        private static readonly HashSet<int> BouncedRings = new HashSet<int>();

        public static void RingTouchedTerrain(ToolRing ring, Collision2D collision)
        {
            if (!ring || collision == null || collision.contactCount == 0) return;
            if (collision.gameObject.layer != 8) return;          // Terrain
            // The first contact's normal must be at least 0.7 horizontal. A normal of (0.9, 0.44)
            // counts as a wall, while (0.3, 0.95) is a floor and is skipped.
            if (Mathf.Abs(collision.GetContact(0).normal.x) < WallNormal) return;
            BouncedRings.Add(ring.GetInstanceID());
        }

        public static void RingThrown(ToolRing ring)
        {
            if (ring) BouncedRings.Remove(ring.GetInstanceID());
        }

        public static bool AfterWallBounce(GameObject source)
        {
            var r = source ? source.GetComponentInParent<ToolRing>() : null;
            return r && BouncedRings.Contains(r.GetInstanceID());
        }

        // ---- wheel climb ----------------------------------------------------
        private sealed class WheelTrack
        {
            /// <summary>
            /// The low point of the current climb window: its height, its x position and the time
            /// it was set.
            /// </summary>
            public float LowY, LowX, LowAt;
            public bool Climbed;
        }

        private const float ClimbHeight = 2f;
        private const float ClimbDrift = 0.6f;
        private const float ClimbTime = 1f;

        private static string wheelName;
        /// <summary>
        /// Saws currently being followed, keyed by their clone object.
        /// </summary>
        private static readonly Dictionary<GameObject, WheelTrack> Wheels =
            new Dictionary<GameObject, WheelTrack>();
        public static void ToolThrown(ToolItem tool)
        {
            // Recognised by the ToolItem name. The time recorded here opens Tick's search window.
            if (tool && tool.name == "Cogwork Saw") wheelThrownAt = Time.time;
        }

        public static void Tick(float now)
        {
            // Searches for the saw clone on every tick for 0.5 s after a throw. wheelThrownAt
            // starts at negative infinity, so there is no search before the first throw.
            if (now - wheelThrownAt < 0.5f) FindWheels(now);
            if (Wheels.Count == 0) return;
            // The list is only allocated when a dead wheel is found. Removal waits until after the
            // loop because the dictionary cannot change while it is being enumerated.
            List<GameObject> dead = null;
            foreach (var kv in Wheels)
            {
                var wheel = kv.Key;
                if (!wheel || !wheel.activeInHierarchy)
                {
                    (dead ?? (dead = new List<GameObject>())).Add(wheel);
                    continue;
                }
                var track = kv.Value;
                var pos = wheel.transform.position;
                // The baseline resets when the wheel goes lower, when the window is older than 1
                // s, or when it drifts more than 0.6 sideways. Otherwise a rise of 2 marks a
                // climb. Example: low point y 0, x 5 at t 10, then y 2.1, x 5.3 at t 10.8 gives
                // Climbed, which stays set.
                if (pos.y < track.LowY || now - track.LowAt > ClimbTime
                    || Mathf.Abs(pos.x - track.LowX) > ClimbDrift)
                {
                    track.LowY = pos.y;
                    track.LowX = pos.x;
                    track.LowAt = now;
                }
                else if (pos.y - track.LowY >= ClimbHeight) track.Climbed = true;
            }
            if (dead != null)
                foreach (var d in dead) Wheels.Remove(d);
        }

        private static float wheelThrownAt = float.NegativeInfinity;

        /// <summary>Resolved from the prefab the game itself loads, then cached.</summary>
        private static string CloneName(string tool, ref string cache)
        {
            // The name is only cached once a prefab has been found, so a failed lookup is tried
            // again on the next call.
            if (cache != null) return cache;
            var item = ToolItemManager.GetToolByName(tool);
            var prefab = item ? item.Usage.ThrowPrefab : null;
            // Unity names an instantiated copy after its prefab with a "(Clone)" suffix.
            if (prefab) cache = prefab.name + "(Clone)";
            return cache;
        }

        /// <summary>A Wheel in flight, found by its clone name.</summary>
        private static void FindWheels(float now)
        {
            string name = CloneName("Cogwork Saw", ref wheelName);
            // GameObject.Find returns at most one object, so each tick can add at most one new
            // wheel.
            var wheel = name == null ? null : GameObject.Find(name);
            if (wheel && wheel.activeInHierarchy && !Wheels.ContainsKey(wheel))
            {
                var p = wheel.transform.position;
                Wheels[wheel] = new WheelTrack { LowY = p.y, LowX = p.x, LowAt = now };
            }
        }

        public static bool WheelClimbed(GameObject source)
        {
            if (!source) return false;
            foreach (var kv in Wheels)
                if (kv.Key && kv.Value.Climbed && source.transform.IsChildOf(kv.Key.transform))
                    return true;
            return false;
        }

        // ---- clashes --------------------------------------------------------
        private const float DeflectWindow = 5f;
        private static readonly Dictionary<GameObject, float> Deflected =
            new Dictionary<GameObject, float>();
        private static string shardName;
        private static float lastLooseClash = float.NegativeInfinity;

        public static void Clashed(Component attack)
        {
            if (!attack) return;
            var go = attack.transform.root.gameObject;
            // A clash with anything that has a HealthManager under the same root is not recorded
            // here.
            if (go.GetComponentInChildren<HealthManager>()) return;
            Deflected[go] = Time.time;
            lastLooseClash = Time.time;
        }

        /// <summary>
        /// A clash with no enemy behind it happened within the last `window` seconds.
        /// </summary>
        public static bool RecentLooseClash(float window) =>
            Time.time - lastLooseClash <= window;

        public static bool IsShrapnel(GameObject source)
        {
            string clone = CloneName("Sting Shard", ref shardName);
            if (!source || clone == null) return false;
            // Walks from the source up through its parents, comparing each name with the shard's
            // clone name.
            for (var t = source.transform; t; t = t.parent)
                if (t.name == clone) return true;
            return false;
        }

        public static bool WasDeflected(GameObject source)
        {
            if (!source) return false;
            // A fireball the nail hit carries its own flag.
            var bolt = source.GetComponentInParent<FireballProjectile>();
            if (bolt && FireballWasHit(bolt)) return true;
            // Otherwise the source counts only if its root clashed within the last 5 s.
            return Deflected.TryGetValue(source.transform.root.gameObject, out float t)
                && Time.time - t <= DeflectWindow;
        }

        /// <summary>
        /// Leaves lastLooseClash, wheelThrownAt and the cached clone names unchanged.
        /// </summary>
        public static void Clear()
        {
            BouncedRings.Clear();
            Wheels.Clear();
            Deflected.Clear();
        }
    }
}

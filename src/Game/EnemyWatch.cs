using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Stylemeter.Core;
using UnityEngine;

namespace Stylemeter.Game {
    // Tracks what the style bonuses ask about an enemy: stunned, lured by a song, still in its shell, fallen, near a theft.
    static class EnemyWatch {
        static readonly HashSet<string> SingStates = new HashSet<string> {
            "Sing", "Pray", "Needolin", "Praying", "Sing Ground", "Sing Air",
        };
        /// <summary>
        /// The stun FSM is left out of Fsms. Having one is what makes an enemy stunnable.
        /// </summary>
        static readonly AccessTools.FieldRef<HealthManager, PlayMakerFSM> StunFsm =
            GameField.Find<HealthManager, PlayMakerFSM>("stunControlFsm");

        const float SongAfter = 2;    // seconds after the song ends that still count as singing
        const float LureAfter = 5;    // seconds after the song ends that the worm still counts as lured
        const float FallY = -2;       // an enemy below this height has fallen
        const float ThiefRange = 4;   // how close Hornet has to be to the thief when geo is lost
        const float ThiefMemory = 10; //seconds
        const float StunGrace = 0.3f; //seconds a stun still counts after the stun state ends

        sealed class Watched {
            public PlayMakerFSM[] Fsms;
            public bool Stunnable;
            public bool Stunned;
            public float StunnedUntil = float.NegativeInfinity;
            public int SongId;
            public float SangAt = float.NegativeInfinity;
            public bool Shelled;
            public bool Fell;
            public float HitAt = float.NegativeInfinity;
            public float ThiefAt = float.NegativeInfinity;
            public HashSet<string> HealStates;
            public HashSet<string> ChannelStates;
            public int LastHp = -1;
            public bool HitInChannel;
        }

        /// <summary>
        /// Entries stay until Clear, including those for dead enemies.
        /// </summary>
        static readonly Dictionary<HealthManager, Watched> All = new Dictionary<HealthManager, Watched>();

        static int songId;
        static bool singing;
        static float songEndedAt = float.NegativeInfinity;

        public static void Tick(float now) {
            var performing = HeroPerformanceRegion.IsPerforming;
            // songId goes up once per song start, so every enemy lured by the same song shares one
            // ID.
            if (performing && !singing) songId++;
            if (!performing && singing) songEndedAt = now;
            singing = performing;
            // Covers the song plus 2 seconds. If the song ends at 10.0, an enemy in a sing state
            // at 11.5 still records it.
            var lured = singing || now - songEndedAt <= SongAfter;
            var robbed = Robbed();
            var hero = HeroController.instance;

            foreach (var hm in HealthManager.EnumerateActiveEnemies()) {
                // Dead enemies are skipped and their state is left as it was.
                if (!hm || hm.GetIsDead()) continue;
                var w = Of(hm);
                var info = EnemyRegistry.Get(hm);

                if (lured && IsSinging(w)) { w.SongId = songId; w.SangAt = now; }
                if (w.Stunnable) TickStun(hm, w, info, now);
                // Becomes set once a shelled species has been hit and is invincible, and is never
                // reset.
                if (info.Species != null && Species.Shelled.Contains(info.Species)
                    && w.HitAt > float.NegativeInfinity && hm.IsInvincible) w.Shelled = true;
                // A fall counts once, and only within 4 seconds of the last hit.
                if (!w.Fell && hm.transform.position.y < FallY && now - w.HitAt <= 4) {
                    w.Fell = true;
                    EngineHost.EnemyFell(hm);
                }

                // Any drop in geo this tick counts, whatever its cause.
                if (robbed && hero
                    && info.Species == "ROSARY_THIEF"
                    && Vector2.Distance(hero.transform.position, hm.transform.position) <= ThiefRange)
                    w.ThiefAt = now;

                // The heal and bind tracking runs only for the boss marked FIRST_WEAVER.
                if (info.BossKey == "FIRST_WEAVER") TickSinner(hm, w, info);
            }
        }

        /// <summary>
        /// FSMs, including those on inactive children, are collected once, the first time the enemy
        /// is seen.
        /// </summary>
        static Watched Of(HealthManager hm) {
            if (All.TryGetValue(hm, out var w)) return w;
            var stun = StunFsm?.Invoke(hm);
            w = new Watched {
                Fsms = hm.GetComponentsInChildren<PlayMakerFSM>(true).Where(f => f != stun).ToArray(),
                Stunnable = stun != null,
            };
            All[hm] = w;
            return w;
        }

        // Only enabled FSMs count.
        static bool IsSinging(Watched w) {
            foreach (var f in w.Fsms)
                if (f && f.enabled && SingStates.Contains(f.ActiveStateName)) return true;
            return false;
        }

        static void TickStun(HealthManager hm, Watched w, EnemyInfo info, float now) {
            var on = false;
            foreach (var f in w.Fsms) {
                var s = f && f.enabled ? f.ActiveStateName : null;
                if (s != null && s.StartsWith("Stun")) { on = true; break; }
            }
            // Keeps the stun valid for 0.3 seconds after it ends, so a stun that ends at 5.0
            // counts for hits until 5.3.
            if (on) w.StunnedUntil = now + StunGrace;
            // EnemyStunned fires only when a stun starts, not on every tick it lasts.
            if (on && !w.Stunned) EngineHost.EnemyStunned(hm);
            w.Stunned = on;
        }

        // True when the geo count has dropped since the last call.
        static int lastGeo = -1;
        /// <summary>
        /// The first call after Clear only records the geo count and returns false.
        /// </summary>
        static bool Robbed() {
            var pd = PlayerData.instance;
            if (pd == null) return false;
            var geo = pd.geo;
            var robbed = lastGeo >= 0 && geo < lastGeo;
            lastGeo = geo;
            return robbed;
        }

        // A heal raises the boss's hp; a hit during its channel that ends the channel outside a heal state breaks the bind.
        static void TickSinner(HealthManager hm, Watched w, EnemyInfo info) {
            // The scan runs once per enemy, on its first sinner tick.
            if (w.HealStates == null) ScanHeal(w);
            // A heal is seen as hp rising between ticks. The first tick only records the hp.
            if (w.LastHp >= 0 && hm.hp > w.LastHp) EngineHost.BossHealed(hm);
            w.LastHp = hm.hp;

            var channelling = InStates(w, w.ChannelStates);
            // The break is judged once the channel ends. Leaving it into a heal state means the
            // heal went through.
            if (w.HitInChannel && !channelling) {
                w.HitInChannel = false;
                if (!InStates(w, w.HealStates)) EngineHost.BindBroken(hm);
            }
        }

        // Heal states hold an AddHP or SetHP action; channel states are those that lead into a heal state.
        static void ScanHeal(Watched w) {
            w.HealStates = new HashSet<string>();
            w.ChannelStates = new HashSet<string>();
            foreach (var f in w.Fsms) {
                if (!f) continue;
                foreach (var s in f.FsmStates)
                    if (s.Actions.Any(a => a is AddHP || a is SetHP)) w.HealStates.Add(s.Name);
                foreach (var s in f.FsmStates)
                    if (!w.HealStates.Contains(s.Name) && s.Transitions.Any(t => w.HealStates.Contains(t.ToState)))
                        w.ChannelStates.Add(s.Name);
            }
            // Logs the found state names, since the heal and channel states come only from this
            // scan.
            if (Plugin.LogStyle.Value) Plugin.Out("SINNER heal=" + string.Join(",", w.HealStates) + " channel=" + string.Join(",", w.ChannelStates));
        }

        static bool InStates(Watched w, HashSet<string> states) {
            if (states == null || states.Count == 0) return false;
            foreach (var f in w.Fsms)
                if (f && f.enabled && states.Contains(f.ActiveStateName)) return true;
            return false;
        }

        public static void HitByHornet(HealthManager hm, float now) {
            if (!hm) return;
            var w = Of(hm);
            w.HitAt = now;
            // This stays false until ScanHeal has run, that is, until the first sinner tick.
            if (w.ChannelStates != null && InStates(w, w.ChannelStates)) w.HitInChannel = true;
        }

        public static void Read(HealthManager hm, float now, ref HitEvent hit) {
            if (!hm) return;
            var w = Of(hm);
            var species = hit.Enemy?.Species;

            hit.Stunned = w.Stunned || now <= w.StunnedUntil;
            // 0 means the enemy did not sing within the last 2 seconds.
            hit.SongId = now - w.SangAt <= SongAfter ? w.SongId : 0;
            // Uses the global song window of 5 seconds and does not need the worm itself to be in
            // a sing state.
            hit.Lured = species == "CRYPT_WORM" && (singing || now - songEndedAt <= LureAfter);
            // A shelled species counts as exposed until it has been seen shelled.
            hit.Exposed = species != null && Species.Shelled.Contains(species) && !w.Shelled;
            // True for 10 seconds after the last thief mark.
            hit.Thief = species == "ROSARY_THIEF" && now - w.ThiefAt <= ThiefMemory;
        }

        public static void HurtBy(HealthManager hm, float now) {
            // Refreshes the thief mark in the same way a geo drop nearby does.
            if (hm && EnemyRegistry.Get(hm).Species == "ROSARY_THIEF") Of(hm).ThiefAt = now;
        }

        /// <summary>
        /// Resetting lastGeo keeps the next Robbed call from comparing against an old count. songId
        /// is not reset.
        /// </summary>
        public static void Clear() { All.Clear(); lastGeo = -1; }
    }
}

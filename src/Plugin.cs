using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Stylemeter.Game;
using Stylemeter.Game.Hud;
using UnityEngine.SceneManagement;

namespace Stylemeter {
    /// <summary>
    /// The version string here is repeated in the load message below, so both need to change
    /// together.
    /// </summary>
    [BepInPlugin(Guid, Name, "0.4.1")]
    public class Plugin : BaseUnityPlugin {
        public const string Guid = "com.zenderex.stylemeter";
        public const string Name = "Stylemeter";

        internal static ManualLogSource Log;
        internal static ConfigEntry<bool> MeterEnabled;
        internal static ConfigEntry<bool> ShowOverlay;
        internal static ConfigEntry<bool> SilkReward;
        internal static ConfigEntry<float> PointsMultiplier;
        internal static ConfigEntry<string> DisabledBonuses;
        internal static ConfigEntry<bool> LogStyle;

        /// <summary>
        /// Once set, the meter display stays off for the rest of the session, so a display error is
        /// logged once rather than every frame.
        /// </summary>
        static bool isHudBroken;

        void Awake() {
            Log = Logger;
            // Config is bound first because other code here reads these static entries, such as
            // LogStyle in EnemyWatch.
            BindConfig();
            var sessionLog = SessionLog.Open(Paths.BepInExRootPath);
            EngineHost.Init();
            SceneManager.activeSceneChanged += EngineHost.OnSceneChanged;
            PatchAll();
            // Open may return null, which is printed as "-".
            Out($"{Name} 0.4.1 loaded, session log: {sessionLog ?? "-"}");
        }

        void BindConfig() {
            MeterEnabled = Config.Bind(
                "Meter", "Enabled", true,
                "Count style points.");
            ShowOverlay = Config.Bind(
                "Meter", "ShowOverlay", true,
                "Show the style meter in the top right corner: the rank, the needle and the feed of bonuses.");
            SilkReward = Config.Bind(
                "Meter", "SilkReward", true,
                "Holding the top rank, SILKSONG, gives Hornet one silk for every 5 seconds held.");
            PointsMultiplier = Config.Bind(
                "Meter", "PointsMultiplier", 1f,
                new ConfigDescription("Every style point is multiplied by this (also in the mod menu: Options > Stylemeter).",
                    new AcceptableValueRange<float>(0.25f, 3f)));
            DisabledBonuses = Config.Bind(
                "Bonuses", "Disabled", "",
                "Bonuses switched off, by name, separated by | (easier in the mod menu: Options > Stylemeter).");
            LogStyle = Config.Bind(
                "Debug", "LogStyle", true,
                "Write every style bonus and rank change to the session log in BepInEx\\Stylemeter\\logs.");
        }

        void Update() {
            EngineHost.Update();
            UpdateHud();
        }

        static void UpdateHud() {
            if (isHudBroken) return;
            try {
                MeterHud.Tick(EngineHost.Engine);
            } catch (Exception e) {
                isHudBroken = true;
                Log.LogError($"Stylemeter: the meter display is off after an error: {e}");
            }
        }

        /// <summary>
        /// Writes to both the BepInEx log and the session log.
        /// </summary>
        internal static void Out(string line) {
            Log.LogInfo(line);
            SessionLog.Write(line);
        }

        static void PatchAll() {
            var harmony = new Harmony(Guid);
            // Each type is patched on its own, so a hook that fails to apply disables only that
            // class's hooks and the rest still load.
            foreach (var type in AccessTools.GetTypesFromAssembly(typeof(Plugin).Assembly)) {
                try {
                    harmony.CreateClassProcessor(type).Patch();
                } catch (Exception e) {
                    Log.LogError($"Hooks in {type.Name} are off: {e}");
                }
            }
        }
    }
}

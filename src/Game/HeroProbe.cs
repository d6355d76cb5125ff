/*
 * Reads the live hero and player data into plain values: TryRead fills a Core.HeroState snapshot,
 * DrainActive says whether play is running unpaused with the hero in control, and the tool queries
 * count and name equipped tools. Each call reads fresh from the game and keeps no state.
 */
using System.Collections.Generic;

namespace Stylemeter.Game
{
    static class HeroProbe
    {
        /// <summary>Reads hero state from the game; false when there's no hero yet.</summary>
        public static bool TryRead(out Core.HeroState state)
        {
            // Set to default first, so every false return hands back an all-default state.
            state = default;
            var hero = HeroController.instance;
            if (!hero) return false;
            // Player data comes from the hero when it has it, else from the global instance.
            var data = hero.playerData ?? PlayerData.instance;
            if (data == null) return false;

            var cs = hero.cState;
            var body = hero.Body;
            var crest = data.CurrentCrestID;

            state = new Core.HeroState
            {
                OnGround = cs.onGround,
                OnWall = cs.wallClinging || cs.wallSliding,
                VelocityX = body ? body.linearVelocity.x : 0f,
                VelocityY = body ? body.linearVelocity.y : 0f,
                Health = data.health,
                MaxHealth = data.maxHealth,
                Silk = data.silk,
                SilkMax = data.CurrentSilkMax,
                SkillCost = data.SilkSkillCost,
                Dead = cs.dead,
                Crest = crest,
                HunterStage = HunterStage(hero, crest),
                InRage = hero.WarriorState.IsInRageMode,
                InReaperMode = hero.ReaperState.IsInReaperMode,
                BarbedBracelet = IsEquipped(GlobalSettings.Gameplay.BarbedWireTool),
            };
            return true;
        }

        /// <summary>True while self-damage is actually hurting the player.</summary>
        public static bool DrainActive()
        {
            var hero = HeroController.instance;
            var gm = GameManager.instance;
            // No hero or GameManager, a pause, or a time scale of zero or less all count as
            // inactive.
            if (!hero || !gm || gm.isPaused || UnityEngine.Time.timeScale <= 0f) return false;

            var cs = hero.cState;
            bool atBench = hero.playerData != null && hero.playerData.atBench;
            return !cs.transitioning && !cs.dead && !hero.controlReqlinquished && !atBench;
        }

        /// <summary>How many tools and skills can add meter this crest.</summary>
        public static int SourceCount()
        {
            // Starts from a base of four, then adds one per equipped Red or Skill tool and one for
            // the harpoon dash: two Red tools, one Skill and the harpoon dash give 4 + 3 + 1 = 8.
            int count = 4;
            foreach (var tool in ToolItemManager.GetAllTools())
            {
                if (tool && tool.IsEquipped && (tool.Type == ToolItemType.Red || tool.Type == ToolItemType.Skill))
                    count++;
            }
            var pd = PlayerData.instance;
            if (pd != null && pd.hasHarpoonDash) count++;
            return count;
        }

        /// <summary>Equipped attack tools by name, for waking bosses.</summary>
        public static string[] AttackTools()
        {
            var names = new List<string>();
            foreach (var tool in ToolItemManager.GetAllTools())
            {
                if (tool && tool.IsEquipped && tool.Type == ToolItemType.Red)
                    names.Add(tool.name);
            }
            return names.ToArray();
        }

        /// <summary>How far a Hunter crest's combo meter has gone.</summary>
        private static int HunterStage(HeroController hero, string crest)
        {
            var hunter = hero.HunterUpgState;
            // Hunter_v2 has stages 0 and 1 against HunterComboHits; Hunter_v3 reaches 2 once the
            // meter is above extra, else 1 or 0 against HunterCombo2Hits; any other crest is 0.
            if (crest == "Hunter_v2")
                return hunter.CurrentMeterHits >= GlobalSettings.Gameplay.HunterComboHits ? 1 : 0;
            if (crest != "Hunter_v3") return 0;
            if (hunter.IsComboMeterAboveExtra) return 2;
            return hunter.CurrentMeterHits >= GlobalSettings.Gameplay.HunterCombo2Hits ? 1 : 0;
        }

        /// <summary>
        /// A null or destroyed tool counts as not equipped.
        /// </summary>
        private static bool IsEquipped(ToolItem tool) => tool && tool.IsEquipped;
    }
}

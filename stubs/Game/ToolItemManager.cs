// Stand-in for the game's ToolItemManager: every tool (built once), lookups, and the refill of equipped tools.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class ToolItemManager {
    public enum ReplenishMethod { BENCH, SHELL_SHARD }

    static readonly string[] Attack = {
        "Straight Pin", "Tri Pin", "Sting Shard", "Tack", "Harpoon", "Curve Claws", "Curve Claws Upgraded",
        "Shakra Ring", "Pimpilo", "Conch Drill", "WebShot Forge", "WebShot Architect", "WebShot Weaver",
        "Screw Attack", "Cogwork Saw", "Cogwork Flier", "Rosary Cannon", "Lightning Rod", "Silk Snare",
    };
    static readonly string[] Support = {
        "Flintstone", "Flea Brew", "Lifeblood Syringe", "Brolly Spike", "Dazzle Bind", "Dazzle Bind Upgraded",
        "Revenge Crystal", "Wisp Lantern",
    };
    static readonly string[] Skills = {
        "Silk Bomb", "Silk Boss Needle", "Silk Spear", "Silk Soar", "Thread Sphere", "Parry", "Silk Charge",
    };

    static List<ToolItem> tools;

    static List<ToolItem> Tools => tools ??= Build();

    static List<ToolItem> Build() {
        var list = new List<ToolItem>();
        foreach (string name in Attack) list.Add(Make(name, ToolItemType.Red, 10, true));
        foreach (string name in Support) list.Add(Make(name, ToolItemType.Blue, 5, false));
        foreach (string name in Skills) list.Add(Make(name, ToolItemType.Skill, 0, false));
        list.Add(Make("Lucky Dice", ToolItemType.Yellow, 0, false));
        list.Add(Make("Fractured Mask", ToolItemType.Blue, 1, false));
        list.Add(Make("Barbed Bracelet", ToolItemType.Yellow, 0, false));
        return list;
    }

    // A thrown tool gets an inactive template named after it (a ring and the claws carry their flight parts).
    static ToolItem Make(string name, ToolItemType type, int charges, bool thrown) {
        var tool = new ToolItem { name = name, Type = type, Capacity = charges };
        tool.SavedData.AmountLeft = charges;
        if (!thrown) return tool;
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(prefab);
        if (name == "Shakra Ring") prefab.AddComponent<ToolRing>();
        if (name.StartsWith("Curve Claws")) prefab.AddComponent<ToolBoomerang>();
        tool.Usage.ThrowPrefab = prefab;
        return tool;
    }

    public static IEnumerable<ToolItem> GetAllTools() => Tools;

    public static IEnumerable<ToolItem> GetEquippedToolsForCrest(string crestId) => Tools.Where(t => t && t.IsEquipped);

    public static ToolItem GetToolByName(string name) => Tools.Find(t => t && t.name == name);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool TryReplenishTools(bool doReplenish, ReplenishMethod method) {
        // Stands in for the game: equipped tools short of charges are refilled; true when any was short.
        bool any = false;
        foreach (ToolItem tool in GetEquippedToolsForCrest(PlayerData.instance?.CurrentCrestID)) {
            if (tool.SavedData.AmountLeft >= tool.Capacity) continue;
            any = true;
            if (doReplenish) tool.SavedData.AmountLeft = tool.Capacity;
        }
        return any;
    }
}

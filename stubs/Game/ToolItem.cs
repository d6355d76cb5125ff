// Stand-in for the game's tools (ToolItem): name, type, equipped flag, charges and the thrown object's template; and a crest's equipped test.
using UnityEngine;

public enum ToolItemType { Red, Blue, Yellow, Skill }

public class ToolItem : UnityEngine.Object {
    public ToolItemType Type;
    public bool IsEquipped;
    // The charges a refill restores.
    public int Capacity;
    public ToolItemData SavedData = new ToolItemData();
    public ToolItemUsage Usage = new ToolItemUsage();
}

public class ToolItemData {
    public int AmountLeft;
}

public class ToolItemUsage {
    public GameObject ThrowPrefab;
}

// A crest counts as equipped while it is the player's current crest.
public class ToolCrest {
    public readonly string Id;

    public ToolCrest(string id) { Id = id; }

    public bool IsEquipped => PlayerData.instance != null && PlayerData.instance.CurrentCrestID == Id;
}

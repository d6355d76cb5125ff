// Stand-in for the game's GlobalSettings.Gameplay: the special tools and crest the mod checks, and the Hunter combo thresholds.
namespace GlobalSettings;

public static class Gameplay {
    public static ToolItem LuckyDiceTool => ToolItemManager.GetToolByName("Lucky Dice");
    public static ToolItem FracturedMaskTool => ToolItemManager.GetToolByName("Fractured Mask");
    public static ToolItem BarbedWireTool => ToolItemManager.GetToolByName("Barbed Bracelet");
    public static ToolCrest ToolmasterCrest { get; } = new ToolCrest("Toolmaster");
    public static int HunterComboHits = 5, HunterCombo2Hits = 8;
}

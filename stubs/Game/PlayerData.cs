// Stand-in for the game's PlayerData: health, silk, crest, rosaries and story flags, with the health rule (blue health, fractured mask).
using System;
using System.Runtime.CompilerServices;
using GlobalSettings;

public class PlayerData {
    public static PlayerData instance;

    public int health = 5, healthBlue, maxHealth = 5;
    public int silk, CurrentSilkMax = 9, SilkSkillCost = 4;
    public int geo;
    public string CurrentCrestID = "Hunter";
    public bool atBench, hasHarpoonDash, defeatedLace1, defeatedMossMother;

    public PlayerData() { instance = this; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeHealth(int amount, bool useBlue, bool maskCanSave) {
        // Stands in for the game: blue health is lost first.
        if (useBlue && amount > 0) {
            int blue = Math.Min(healthBlue, amount);
            healthBlue -= blue;
            amount -= blue;
        }
        if (amount <= 0) return;
        // Stands in for the game: an equipped fractured mask with a charge left turns a lethal hit into a save, spending the charge.
        ToolItem mask = Gameplay.FracturedMaskTool;
        if (maskCanSave && health - amount <= 0 && mask && mask.IsEquipped && mask.SavedData.AmountLeft > 0) {
            mask.SavedData.AmountLeft--;
            return;
        }
        health = Math.Max(0, health - amount);
    }
}

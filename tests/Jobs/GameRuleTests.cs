/*
 * Integration tests on the shared game fixture, driven through Play with text commands that spawn
 * enemies, hit, hurt, wait, set fields, call methods and press menu keys. Each test checks the
 * printed output and the bonus names that were awarded. The constructor resets the fixture and
 * starts a combo before every test. Tests that change equipment, save data, config or the session
 * log folder put them back in a finally block, because all tests in the "game" collection share
 * one fixture and would otherwise see leftover state.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Stylemeter.Tests;

/// <summary>The rules and branches the jobs rest on, in the hooks, the host glue, the panel and the logs.</summary>
[Collection("game")]
public class GameRuleTests
{
    private readonly GameFixture game;

    public GameRuleTests(GameFixture game)
    {
        this.game = game;
        // xUnit builds a new instance for each test, so this reset runs before every test.
        game.Fresh();
        // A combo under way, which most bonuses need.
        game.Play("enemy c0 Crawlbug 10", "hit c0 Attacks/Slash 10", "wait 0.6");
    }

    [Fact]
    public void AHitThatTakesNoHpPaysNothing()
    {
        // The enemy is made invincible so the slash takes no HP, and then there must be neither an
        // award nor a FOE line.
        var (output, awards) = game.Play("enemy g1 Shellwood 20", "set g1 IsInvincible true", "hit g1 Attacks/Slash 20");
        Assert.Empty(awards);
        Assert.DoesNotContain("FOE", output);
    }

    [Theory]
    [InlineData("spikes", "SPIKED")]
    [InlineData("enemy:w2", "CROSSFIRE")]
    public void WorldKillsPayByTheirCause(string cause, string bonus)
    {
        // The slash of 2 leaves w1 at 8 of its 10 HP, so the world hit of 10 is the kill. The
        // award then depends on the cause: a spike hazard, or the other enemy w2.
        var (_, awards) = game.Play("enemy w1 Crawlbug 10", "enemy w2 Spitter 10", "hit w1 Attacks/Slash 2", $"world w1 {cause} 10");
        Assert.Contains(bonus, awards);
    }

    [Fact]
    public void ATickThatKillsPaysForItsElement()
    {
        // The slash leaves 2 of 3 HP, so the poison tick of 5 is the kill. Its output line names
        // the element, and the award is TOXIC.
        var (output, awards) = game.Play("enemy k1 Crawlbug 3", "hit k1 Attacks/Slash 1", "tick k1 5 poison");
        Assert.Contains("TICK Crawlbug element=Poison", output);
        Assert.Contains("TOXIC", awards);
    }

    [Theory]
    [InlineData("tink", "call hero DownspikeBounce")]
    [InlineData("call hero DownspikeBounce", "tink")]
    public void ASpikeTinkAndABounceEitherWayRoundPayTheSpikePogo(string first, string second)
    {
        // Down-attacking is set first, and the spike tink and the bounce are played 0.2 s apart in
        // both orders, so the pogo must be matched whichever event comes first.
        var (output, awards) = game.Play("set hero cState.downAttacking true", first, "wait 0.2", second);
        Assert.Contains("POGO spikes", output);
        Assert.Contains("BED OF NAILS", awards);
    }

    [Theory]
    [InlineData("Lucky Dice", "set hero luckyDiceShieldedHits 1", "SAVE dice", "LOADED DICE")]
    [InlineData("Fractured Mask", "set data health 1", "SAVE mask", "DEATH DEFIANCE")]
    public void AToolThatTakesAHitPaysItsSave(string tool, string setup, string line, string bonus)
    {
        try
        {
            // The tool key is quoted because the tool name has a space. The setup readies the tool
            // to take the hurt, either with one shielded hit or with health at 1.
            var (output, awards) = game.Play($"set \"tool:{tool}\" IsEquipped true", setup, "enemy s1 Knight 50", "hurt s1");
            Assert.Contains(line, output);
            Assert.Contains(bonus, awards);
        }
        finally
        {
            // Unequips the tool and sets AmountLeft back to 1, so later tests on the shared
            // fixture start from the same tool state.
            game.Play($"set \"tool:{tool}\" IsEquipped false", $"set \"tool:{tool}\" SavedData.AmountLeft 1");
        }
    }

    [Theory]
    [InlineData("explosion", true)]
    [InlineData("spikes", false)]
    public void OnlyAnExplosionHurtPaysAwMan(string hazard, bool paid)
    {
        var (_, awards) = game.Play("enemy x1 Bomber 50", $"hurt x1 hazard={hazard}");
        // Only the explosion hazard may pay AW MAN. The spikes case checks that the award is
        // absent.
        Assert.Equal(paid, awards.Contains("AW MAN"));
    }

    [Fact]
    public void ADartThroughAnEnemysAttackThenASilkChargeKillPaysThreadTheNeedle()
    {
        // The damager is found before the try block so the finally block can always switch it off
        // again.
        var damager = Host.Hero.transform.Find("Special Attacks/Silk Charge Damager").gameObject;
        try
        {
            damager.SetActive(true);
            // The enemy hurts the hero while the Silk Charge damager is active, and then a kill is
            // dealt with that damager as the hit source.
            var (_, awards) = game.Play("enemy d1 Crawlbug 10", "wait 0.1", "hurt d1",
                "hit d1 \"Special Attacks/Silk Charge Damager\" 10");
            Assert.Contains("THREAD THE NEEDLE", awards);
        }
        finally
        {
            damager.SetActive(false);
        }
    }

    [Theory]
    [InlineData("SHELL_SHARD", true)]
    [InlineData("BENCH", false)]
    public void OnlyAShellShardRefillPaysTheRestock(string method, bool paid)
    {
        try
        {
            // Tri Pin is equipped and thrown so there is something to refill. TryReplenishTools is
            // then called with the refill method, and only SHELL_SHARD may pay RESTOCK.
            var (_, awards) = game.Play("set \"tool:Tri Pin\" IsEquipped true", "throw \"Tri Pin\"",
                $"call ToolItemManager TryReplenishTools true {method}");
            Assert.Equal(paid, awards.Contains("RESTOCK"));
        }
        finally
        {
            game.Play("set \"tool:Tri Pin\" IsEquipped false");
        }
    }

    [Theory]
    [InlineData(false, "UNLACED")]
    [InlineData(true, "TOUCHÉ")]
    public void LacesTitleNamesHerFirstOrSecondFight(bool defeatedBefore, string win)
    {
        try
        {
            // The defeatedLace1 flag in save data picks which win is paid. The large, titled enemy
            // is killed by 30 damage, and the scene change to Arena_2 then pays the win with no
            // wait.
            var (_, awards) = game.Play($"set data defeatedLace1 {defeatedBefore}", "enemy l1 Lace 30 large",
                "title l1 LACE", "hit l1 Attacks/Slash 30", "scene Arena_2");
            Assert.Contains(win, awards);
        }
        finally
        {
            game.Play("set data defeatedLace1 false");
        }
    }

    [Fact]
    public void TheOptionsRowIsAddedOnceBeforeBack()
    {
        game.Play("options", "options");
        // The `&& go` filter drops destroyed objects, because Unity's bool conversion is false for
        // them. Opening options twice must still leave exactly one row.
        var rows = Resources.FindObjectsOfTypeAll<GameObject>().Where(go => go.name == "StylemeterOptions" && go);
        Assert.Single(rows);
        // Reads the private entries field of MenuButtonList by reflection, then each entry's
        // selectable, to get the menu order by object name.
        var entries = (System.Array)HarmonyLib.AccessTools.Field(typeof(MenuButtonList), "entries").GetValue(Host.UI.optionsMenuScreen.GetComponent<MenuButtonList>());
        var names = entries.Cast<object>().Select(e => ((UnityEngine.UI.Selectable)HarmonyLib.AccessTools.Field(e.GetType(), "selectable").GetValue(e)).name);
        Assert.Equal(new[] { "KeyboardButton", "StylemeterButton", "ApplyButton" }, names);
    }

    [Fact]
    public void TheMultiplierStopsAtItsEndsAndSubmitWrapsIt()
    {
        try
        {
            // Twelve presses right from the default of 1 must stop at 3 rather than go past it. A
            // submit at the top then wraps the value to 0.25.
            game.Play(new[] { "options", "select StylemeterButton", "press submit", "wait 0.3" }
                .Concat(Enumerable.Repeat("press right", 12)).ToArray());
            Assert.Contains("PointsMultiplier = 3", game.ConfigText);
            game.Play("press submit");
            Assert.Contains("PointsMultiplier = 0.25", game.ConfigText);
        }
        finally
        {
            // Closes the panel and puts the multiplier back to 1 for later tests.
            game.Play("press cancel", "config Meter PointsMultiplier 1");
        }
    }

    [Fact]
    public void TheWholeSectionRowSwitchesEveryBonusOfItsSection()
    {
        try
        {
            // One press right on the Needle row picks that section. Submit on the Whole section
            // row then switches off every bonus in it.
            game.Play("options", "select StylemeterButton", "press submit", "wait 0.3", "select Needle", "press right",
                "select \"Whole section\"", "press submit");
            Assert.Contains("Disabled = ", game.ConfigText);
            // Takes the single Disabled line, drops its 11-character "Disabled = " prefix and
            // splits the rest on | into bonus names.
            var off = game.ConfigText.Split('\n').Single(l => l.StartsWith("Disabled = "))[11..].Split('|');
            Assert.Contains("KILL", off);
            Assert.Contains("PIN DROP", off);
            game.Play("press submit");
            // A second submit switches the section back on and leaves Disabled empty. The \r
            // characters are removed so the check passes with either line ending.
            Assert.Contains("Disabled = \n", game.ConfigText.Replace("\r", ""));
        }
        finally
        {
            game.Play("press cancel", "config Bonuses Disabled");
        }
    }

    [Fact]
    public void TheHudFadesOutOnceTheComboAndItsFeedAreGone()
    {
        Assert.Contains("hud ", game.Play("show").Output);
        // After the title scene and 9 s of waiting, there is no combo and no feed, so show no
        // longer prints a hud line.
        Assert.DoesNotContain("hud ", game.Play("scene Menu_Title", "wait 9", "show").Output);
    }

    [Fact]
    public void TheArchiveKeepsTwoHundredAndAnArchivedNameIsDroppedFromLogs()
    {
        var root = Path.Combine(game.Root, "archive");
        var logs = Path.Combine(root, "Stylemeter", "logs");
        var old = Directory.CreateDirectory(Path.Combine(logs, "old")).FullName;
        // Seeds 200 archived files with older stamps and 10 live logs, plus one archived file that
        // has the same name as the oldest live log.
        for (int i = 0; i < 200; i++) File.WriteAllText(Path.Combine(old, $"session-20190101-{i:000000}.log"), "");
        for (int i = 0; i < 10; i++) File.WriteAllText(Path.Combine(logs, $"session-20200101-0000{i:00}.log"), "");
        File.WriteAllText(Path.Combine(old, "session-20200101-000000.log"), "archived");
        try
        {
            // Opening a session must keep the archive at 200 with the oldest 2019 file gone, leave
            // the archived copy's content untouched, and still leave 10 live logs.
            Stylemeter.Game.SessionLog.Open(root);
            Assert.Equal(200, Directory.GetFiles(old).Length);
            Assert.False(File.Exists(Path.Combine(old, "session-20190101-000000.log")));
            Assert.Equal("archived", File.ReadAllText(Path.Combine(old, "session-20200101-000000.log")));
            Assert.Equal(10, Directory.GetFiles(logs, "session-*.log").Length);
        }
        finally
        {
            // Points the session log back at the fixture's BepInEx folder, so later tests log
            // where they expect.
            Stylemeter.Game.SessionLog.Open(Path.Combine(game.Root, "BepInEx"));
        }
    }
}

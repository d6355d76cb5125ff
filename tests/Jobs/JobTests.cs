/*
 * End-to-end tests, one for each feature, run through the same shared fixture. Each test starts
 * from a reset, drives the game with Play commands, and checks the output text, the awards, the
 * config file text or the engine state through GameFixture.Engine. Tests that change config or the
 * session log folder restore them in finally, so other tests in the "game" collection see the
 * defaults.
 */
using System.IO;
using System.Linq;
using Example;
using Stylemeter.Game;
using Stylemeter.Game.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Stylemeter.Tests;

/// <summary>One test a job, through the plug-in as the example loads it.</summary>
[Collection("game")]
public class JobTests
{
    private readonly GameFixture game;

    public JobTests(GameFixture game)
    {
        this.game = game;
        game.Fresh();
    }

    [Fact]
    public void PluginLoadsWithEveryHookOnAndWritesItsConfig()
    {
        // Startup output must name the version and the log root and contain no warnings or errors.
        // The (?m) flag lets ^ match at each line, so every config key must open a line.
        Assert.Contains("Stylemeter 0.4.1 loaded, session log: " + game.Root, game.StartOutput);
        Assert.DoesNotContain("[Warning", game.StartOutput);
        Assert.DoesNotContain("[Error", game.StartOutput);
        foreach (var key in new[] { "Enabled", "ShowOverlay", "SilkReward", "PointsMultiplier", "Disabled", "LogStyle" })
            Assert.Matches($"(?m)^{key} = ", game.ConfigText);
    }

    [Fact]
    public void NeedleKillWritesAStyleLineAndStartsACombo()
    {
        // A full-HP slash kill must write a STYLE line with its points and leave the meter in a
        // combo.
        var (output, _) = game.Play("enemy k1 Crawlbug 10", "hit k1 Attacks/Slash 10");
        Assert.Matches(@"STYLE \+\d+ KILL \(", output);
        Assert.True(GameFixture.Engine.Meter.InCombo);
    }

    [Fact]
    public void BounceAfterADownHitPaysThePogo()
    {
        // The hero is set off the ground before the down-slash, and the bounce that follows the
        // hit must pay pogo.
        var (_, awards) = game.Play("enemy p1 Flyer 30 flying", "set hero cState.onGround false",
            "hit p1 Attacks/DownSlash 5", "call hero DownspikeBounce");
        Assert.Contains("pogo", awards);
    }

    [Fact]
    public void BeingHurtDropsTheRank()
    {
        // Two kills 0.6 s apart raise the rank to at least 1. The hurt must then lower it by
        // exactly one and log the change using both rank names.
        game.Play("enemy h1 Crawlbug 10", "enemy h2 Crawlbug 10", "hit h1 Attacks/Slash 10", "wait 0.6",
            "hit h2 \"Special Attacks/Needle Throw\" 10");
        int rank = GameFixture.Engine.Meter.Rank;
        Assert.True(rank >= 1);
        var (output, _) = game.Play("enemy h3 Crawlbug 10", "hurt h3");
        Assert.Equal(rank - 1, GameFixture.Engine.Meter.Rank);
        Assert.Contains("RANK " + EngineHost.RankName(rank) + " -> " + EngineHost.RankName(rank - 1), output);
    }

    [Fact]
    public void TitledBossKillPaysItsNamedWinEightSecondsLater()
    {
        // At 7.5 s after the kill the named win has not paid, and after 0.6 s more, 8.1 s in all,
        // it has. The win's name differs from the enemy's title.
        var (_, awards) = game.Play("enemy b1 Widow 40 large", "title b1 SPINNER", "hit b1 Attacks/Slash 40", "wait 7.5");
        Assert.DoesNotContain("WIDOWMAKER", awards);
        (_, awards) = game.Play("wait 0.6");
        Assert.Contains("WIDOWMAKER", awards);
    }

    [Fact]
    public void FiveSecondsHeldAtTheTopRankGiveHornetOneSilk()
    {
        // Silk is set to zero first so that one award reads as exactly 1. Force puts the meter at
        // rank 7, and 5.2 s is just past the 5-second hold.
        game.Play("set data silk 0");
        GameFixture.Engine.Meter.Force(7, 1f);
        var (output, _) = game.Play("wait 5.2");
        Assert.Contains("SILK +1 for SILKSONG held", output);
        Assert.Equal(1, Host.Data.silk);
    }

    [Fact]
    public void HudShowsTheRankWordAndTheFeedInACombo()
    {
        // The HUD shows the first letter of the rank name, a feed line for the kill and a needle
        // bar of nonzero width.
        var (output, _) = game.Play("enemy u1 Crawlbug 10", "hit u1 Attacks/Slash 10", "wait 0.5", "show");
        var word = EngineHost.RankName(GameFixture.Engine.Meter.Rank);
        Assert.Contains($"Rank initial: \"{word[..1]}\"", output);
        Assert.Matches(@"Feed \d: ""\+ KILL""", output);
        Assert.Matches(@"needle lit width [1-9]", output);
    }

    [Fact]
    public void OptionsRowOpensThePanelWhereASwitchedOffBonusIsSavedAndStopsPaying()
    {
        try
        {
            // Keyboard steps that open the Stylemeter panel from the options menu and move into
            // its rows.
            game.Play("options", "press down", "press submit", "wait 0.3", "press down", "press right", "press down");
            Assert.True(GameObject.Find("Stylemeter Panel"));
            PanelRow Selected() => EventSystem.current.currentSelectedGameObject.GetComponent<PanelRow>();
            // Presses down at most 10 times until the selected row holds the KILL bonus, so a
            // missing row cannot loop forever.
            for (int i = 0; i < 10 && Selected().Bonus?.Name != "KILL"; i++) game.Play("press down");
            // Submit switches KILL off and cancel closes the panel. The config must then list KILL
            // as disabled, and a kill must pay no KILL award.
            game.Play("press submit", "press cancel");
            Assert.Contains("Disabled = KILL", game.ConfigText);
            var (_, awards) = game.Play("enemy o1 Crawlbug 10", "hit o1 Attacks/Slash 10");
            Assert.DoesNotContain("KILL", awards);
        }
        finally
        {
            // A config command with no value clears the Disabled list.
            game.Play("config Bonuses Disabled");
        }
    }

    [Fact]
    public void ChangedConfigEntryReachesTheEngine()
    {
        try
        {
            game.Play("config Meter PointsMultiplier 2");
            // The engine settings must hold the new value right after the config change.
            Assert.Equal(2f, GameFixture.Engine.Settings.PointsMultiplier);
        }
        finally
        {
            game.Play("config Meter PointsMultiplier 1");
        }
    }

    [Fact]
    public void NewStartArchivesTheOldestSessionLog()
    {
        var root = Path.Combine(game.Root, "rotation");
        var logs = Directory.CreateDirectory(Path.Combine(root, "Stylemeter", "logs")).FullName;
        // Ten live logs fill the folder. Opening a new session must keep the count at 10 with the
        // new file among them and move the oldest into old.
        for (int i = 0; i < 10; i++) File.WriteAllText(Path.Combine(logs, $"session-20200101-0000{i:00}.log"), "");
        try
        {
            var opened = SessionLog.Open(root);
            Assert.Equal(10, Directory.GetFiles(logs, "session-*.log").Length);
            Assert.Contains(opened, Directory.GetFiles(logs));
            Assert.True(File.Exists(Path.Combine(logs, "old", "session-20200101-000000.log")));
        }
        finally
        {
            // Points the session log back at the fixture's BepInEx folder for the tests that
            // follow.
            SessionLog.Open(Path.Combine(game.Root, "BepInEx"));
        }
    }

    [Fact]
    public void ReturningToTheTitleEndsTheCombo()
    {
        game.Play("enemy t1 Crawlbug 10", "hit t1 Attacks/Slash 10");
        Assert.True(GameFixture.Engine.Meter.InCombo);
        // Loading the title scene alone must end the running combo.
        game.Play("scene Menu_Title");
        Assert.False(GameFixture.Engine.Meter.InCombo);
    }
}

/*
 * Drives StyleEngine through its hit, bounce, boss, damage and tick calls and checks the awards it
 * raises. Each test gets a fresh engine whose Random always gives 0.5 and records every Award in
 * order. Each test starts with the hero standing on the ground at time 0 with full health. Helper
 * hits kill by default, taking a foe from 10 HP to 0, or leave it at 5.
 */
using System.Collections.Generic;
using System.Linq;
using Stylemeter.Core;
using Xunit;

namespace Stylemeter.Tests;

public class StyleEngineTests
{
    private readonly StyleEngine engine = new StyleEngine { Random = () => 0.5 };
    private readonly List<Award> awards = new();
    /// <summary>
    /// Each Enemy() call takes the next id, so every hit in a test lands on a different foe.
    /// </summary>
    private int nextId = 1;

    public StyleEngineTests()
    {
        engine.Awarded += awards.Add;
        Stand(0f, onGround: true);
    }

    private void Stand(float now, bool onGround) =>
        engine.Observe(now, new HeroState { OnGround = onGround, Health = 5, MaxHealth = 5, Crest = "Hunter" });

    private EnemyInfo Enemy(bool boss = false) =>
        new EnemyInfo { Id = nextId++, Name = "Enemy", MaxHp = 20, IsBoss = boss, BossKey = boss ? BossBonuses.Widow : null };

    private void Hit(float now, EnemyInfo enemy, AttackKind kind = AttackKind.NeedleSide, bool kill = true) =>
        engine.OnHit(new HitEvent { Time = now, Enemy = enemy, Kind = kind, HpBefore = 10, HpAfter = kill ? 0 : 5, Killed = kill });

    private List<string> Names => awards.Select(a => a.Name).ToList();

    [Fact]
    public void NeedleKillPaysKill()
    {
        Hit(1f, Enemy());
        var kill = Assert.Single(awards, a => a.Name == "KILL");
        Assert.Equal(Bonuses.Kill.Points, kill.Total);
    }

    [Fact]
    public void RepeatingOneAttackWearsItsPerHitBonuses()
    {
        // Kills come at 1, 3, 5, 7 and 9 seconds, all with the default NeedleSide.
        for (var i = 0; i < 5; i++) Hit(1f + 2 * i, Enemy());
        var kills = awards.Where(a => a.Name == "KILL").Select(a => a.Total).ToList();
        // Each KILL total is no higher than the one before it, and the last is strictly lower than
        // the first.
        Assert.True(kills.Zip(kills.Skip(1)).All(p => p.Second <= p.First) && kills[^1] < kills[0]);
        // A fresh source pays in full.
        Hit(20f, Enemy(), AttackKind.NeedleDash);
        Assert.Equal(Bonuses.DashSlash.Points, awards.Single(a => a.Name == "DASH SLASH").Total);
    }

    [Theory]
    [InlineData(0.1f, true)]
    [InlineData(-0.1f, true)]  // the bounce may come first
    [InlineData(0.3f, false)]
    public void BounceWithinAFifthOfASecondOfADownHitPaysThePogo(float bounceAfter, bool paid)
    {
        Stand(0.5f, onGround: false);
        for (var i = 0; i < 3; i++)
        {
            var at = 1f + i;
            // A negative offset reports the bounce 0.1 s before its hit. Offsets of ±0.1 s pay,
            // while 0.3 s does not; kill: false keeps each foe alive.
            if (bounceAfter < 0) engine.OnPogoBounce(at + bounceAfter);
            Hit(at, Enemy(), AttackKind.NeedleDown, kill: false);
            if (bounceAfter > 0) engine.OnPogoBounce(at + bounceAfter);
        }
        Assert.Equal(paid, Names.Contains(Bonuses.PogoChain.Name));
    }

    [Theory]
    [InlineData(0.4f, new[] { "DUET", "TRIO" })]
    [InlineData(0.6f, new string[0])]
    public void KillsWithinHalfASecondPayDuetThenTrio(float gap, string[] expected)
    {
        // A gap of 0.4 puts kills at 1, 1.4 and 1.8 s, each within half a second of the last, so
        // DUET and then TRIO are paid in that order. At 0.6 neither is paid.
        for (var i = 0; i < 3; i++) Hit(1f + i * gap, Enemy());
        Assert.Equal(expected, Names.Where(n => n == "DUET" || n == "TRIO"));
    }

    [Fact]
    public void SwitchedOffBonusPaysNothing()
    {
        engine.Settings.Disable(new List<string> { "KILL" });
        Hit(1f, Enemy());
        Assert.DoesNotContain("KILL", Names);
        // Disabling KILL removes only that name; the same hit still pays NeedleGround.
        Assert.Contains(Bonuses.NeedleGround.Name, Names);
    }

    [Theory]
    [InlineData(0.25f)]
    [InlineData(3f)]
    public void MultiplierScalesEveryTotal(float multiplier)
    {
        // This second test instance brings its own engine, award list and ids, with only the
        // multiplier changed.
        var scaled = new StyleEngineTests();
        scaled.engine.Settings.PointsMultiplier = multiplier;
        foreach (var run in new[] { this, scaled })
        {
            // Both runs get the same three hits: a wound at 1 s, then kills at 1.5 and 2.5 s.
            run.Hit(1f, run.Enemy(), kill: false);
            run.Hit(1.5f, run.Enemy());
            run.Hit(2.5f, run.Enemy());  // DOUBLE KILL, a flat bonus
        }
        Assert.Contains("DOUBLE KILL", Names);
        // Rank-reaching bonuses a bigger multiplier may add are left out of the comparison.
        var paid = scaled.awards.Where(a => Names.Contains(a.Name)).ToList();
        // The scaled run must pay the baseline's names in the same order, and each total must be
        // the baseline total times the multiplier to three places. For example, a 40 at 1x must be
        // 10 at 0.25.
        Assert.Equal(Names, paid.Select(a => a.Name));
        Assert.All(awards.Zip(paid), p => Assert.Equal(p.First.Total * multiplier, p.Second.Total, 3));
    }

    [Fact]
    public void TitledBossPaysItsWinEightSecondsAfterTheKill()
    {
        var boss = Enemy(boss: true);
        engine.OnBossTitle(0.5f, boss);
        Hit(1f, boss);
        var win = BossBonuses.WinFor(BossBonuses.Widow).Name;
        // The kill was at 1 s, so the win is withheld at 8.9 s and paid at 9 s, eight seconds
        // later.
        engine.Tick(8.9f, 0.1f, true);
        Assert.DoesNotContain(win, Names);
        engine.Tick(9f, 0.1f, true);
        Assert.Contains(win, Names);
    }

    [Fact]
    public void BeingHurtDropsTheRank()
    {
        engine.Meter.Force(3, 0.5f);
        engine.OnHeroDamaged(1f, soft: false);
        Assert.Equal(2, engine.Meter.Rank);
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void FiveSecondsHeldAtTheTopEarnSilk(bool rewardOn, int expected)
    {
        engine.Settings.IsSilkRewardOn = rewardOn;
        var earned = 0;
        engine.SilkEarned += () => earned++;
        engine.Meter.Force(7, 1f);
        var now = 0f;
        // After 294 frames of 1/60 s, about 4.9 s at the top rank, no silk has been paid yet.
        for (var frame = 0; frame < 294; frame++) engine.Tick(now += 1f / 60, 1f / 60, true);
        Assert.Equal(0, earned);
        // Twelve more frames pass the 5 s mark. The rank is still 7, and silk is paid once if the
        // reward is on and never if it is off.
        for (var frame = 0; frame < 12; frame++) engine.Tick(now += 1f / 60, 1f / 60, true);
        Assert.Equal(7, engine.Meter.Rank);
        Assert.Equal(expected, earned);
    }
}

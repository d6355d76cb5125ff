/*
 * Turns timestamped game events into style points. Public On… hooks and OnHit store the event time
 * in Now, update timers, per-enemy records, the current air series, the boss fight and tool-use
 * windows, and then call Give. Give applies the thread, height and boss multipliers, adds the
 * total to the meter, pushes it to the feed and raises Awarded. Observe reads the hero's state
 * each frame and compares it with the previous state to catch edges. Tick drains the meter, pays
 * the time-based streaks, settles pending grazes and boss fights, and flushes the flat bonuses
 * that OnRankChanged queued during a rank change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stylemeter.Core
{
    /// <summary>Takes game events, keeps every timer and streak, decides what pays, and feeds the meter. Time arrives as a parameter, so it can be tested on any machine.</summary>
    internal sealed class StyleEngine
    {
        /// <summary>
        /// Shared collaborators: Give adds to Meter and pushes to Feed, Begin and Peek read their
        /// multipliers from Threads and Height, and Wear charges Threads for each attributed hit.
        /// </summary>
        public readonly StyleMeter Meter = new StyleMeter();
        public readonly ThreadSet Threads = new ThreadSet();
        public readonly HeightTracker Height = new HeightTracker();
        public readonly StyleFeed Feed = new StyleFeed();

        /// <summary>
        /// Time of the latest event or frame, which every window below is measured from; most
        /// public entries set it before doing anything else.
        /// </summary>
        public float Now { get; private set; }
        /// <summary>
        /// Only Observe replaces this; the previous value is passed to ObserveHealth and
        /// ObserveCrest as was, so they can react to changes rather than to steady states.
        /// </summary>
        public HeroState Hero { get; private set; }

        /// <summary>Every random decision reads through this, so a seeded Random makes a whole combo repeatable.</summary>
        public Func<double> Random = new Random().NextDouble;

        /// <summary>
        /// Give checks IsEnabled and PointsMultiplier here, and TickSilkReward checks
        /// IsSilkRewardOn.
        /// </summary>
        public StyleSettings Settings { get; } = new StyleSettings();
        /// <summary>
        /// Raised by Give for every enabled bonus, silent ones included, with each multiplier and
        /// the final total.
        /// </summary>
        public event Action<Award> Awarded;

        public StyleEngine()
        {
            // OnRankChanged resets per-combo state when a combo starts and queues rank-up bonuses,
            // so it has to be attached before any points are added.
            Meter.RankChanged += OnRankChanged;
        }

        /// <summary>
        /// Start of the current uninterrupted fall; FallTime reads it for Death From Above.
        /// </summary>
        private float fallingSince = Never;
        private AirSeries air;
        /// <summary>
        /// A down hit and a pogo bounce can arrive in either order. The down hit stores its time
        /// and enemy and marks itself unpaired, and whichever of the two comes second within 0.2 s
        /// calls Pogo.
        /// </summary>
        private float lastDownHit = Never;
        private EnemyInfo lastDownHitEnemy;
        private bool downHitPaired = true;
        /// <summary>
        /// Time of a bounce that found no unpaired down hit, kept so a down hit arriving up to 0.2
        /// s later can pair with it.
        /// </summary>
        private float lastLoneBounce = Never;
        /// <summary>
        /// Times of the last spring, down dash and wall jump, read by StateKill for Springboard (1
        /// s window), Dive Bomb and Off The Wall (0.5 s windows).
        /// </summary>
        private float lastSpring = Never;
        private float lastDownDash = Never;
        private float lastWallJump = Never;

        public void OnPogoBounce(float now)
        {
            Now = now;
            // Example: a down hit at 4.00 and a bounce at 4.15 pair and call Pogo; a bounce at
            // 4.25 is stored as a lone bounce instead.
            if (!downHitPaired && now - lastDownHit <= 0.2f) Pogo();
            else lastLoneBounce = now;
        }

        public void OnSpringBounce(float now) { Now = now; lastSpring = now; }
        public void OnDownDash(float now) { Now = now; lastDownDash = now; }
        public void OnWallJump(float now) { Now = now; lastWallJump = now; }

        public void OnDoubleJump(float now)
        {
            Now = now;
            // A double jump is recorded only inside an open air series; StateKill reads it for
            // Second Wind.
            if (air != null) air.DoubleJumped = true;
        }

        /// <summary>
        /// Zero when the hero is not falling, so DeathFromAbove's 1.5 s test fails on the ground or
        /// while rising.
        /// </summary>
        private float FallTime => fallingSince != Never ? Now - fallingSince : 0;

        /// <summary>
        /// Opens an air series on the first frame off the ground and closes it through Land once
        /// HeightTracker no longer reports the hero as airborne. The else keeps a series from
        /// opening and closing on the same frame.
        /// </summary>
        private void ObserveAir()
        {
            if (!Hero.OnGround && air == null) air = new AirSeries { Start = Now };
            else if (air != null && !Height.Airborne(Now)) Land();
            // Falling needs downward speed beyond 0.5. Any frame on the ground or rising resets
            // fallingSince, so FallTime only ever measures one continuous fall.
            if (!Hero.OnGround && Hero.VelocityY < -.5f)
            {
                if (fallingSince == Never) fallingSince = Now;
            }
            else fallingSince = Never;
        }

        private void Land()
        {
            // Touch Grass needs three or more actions, counted in Begin while airborne, and a
            // series lasting at least 10 s. Example: a series starting at 20.0 and landing at 30.5
            // with four actions pays.
            if (air.Actions >= 3 && Now - air.Start >= 10f) GiveFlat(Bonuses.TouchGrass);
            air = null;
        }

        private void TickAir()
        {
            // Hang Time pays once per series, as soon as the series is 5 s old with three or more
            // actions. It is reached only through TickStreaks, so only while draining in combo.
            if (air == null || air.HangTime || air.Actions < 3 || Now - air.Start < 5f) return;
            air.HangTime = true;
            GiveFlat(Bonuses.HangTime);
        }

        /// <summary>
        /// Records the down hit for pairing, feeds the Witch's Cat's Cradle count, and pairs at
        /// once with a lone bounce at most 0.2 s old.
        /// </summary>
        private void DownHit(EnemyInfo enemy)
        {
            lastDownHit = Now;
            lastDownHitEnemy = enemy;
            downHitPaired = false;
            WitchDownHit();
            if (Now - lastLoneBounce <= 0.2f)
            {
                // Clearing the lone bounce keeps one bounce from pairing with two down hits.
                lastLoneBounce = Never;
                Pogo();
            }
        }

        /// <summary>
        /// Runs once per paired down hit and bounce. Medley is checked even without an air series,
        /// and the chain bonuses below need one.
        /// </summary>
        private void Pogo()
        {
            downHitPaired = true;
            lastPogoAt = Now;
            Medley(lastDownHitEnemy.IsBoss);
            if (air == null) return;
            air.Pogos++;
            air.PogoEnemies.Add(lastDownHitEnemy.Id);
            // Peek, so chain bonuses neither count as another action nor use up the height bonus
            // that the hit itself took.
            var s = Peek(null, lastDownHitEnemy.IsBoss);
            if (air.Pogos >= 3)
                Give(Bonuses.PogoChain, s, Bonuses.PogoChain.Points * (air.Pogos == 3 ? 3 : 1), chainCount: air.Pogos);
            // One Up pays only on exactly the eighth pogo and Old Habits only on exactly the
            // fifth, so each can pay at most once per series.
            if (air.Pogos == 8) Give(Bonuses.OneUp, s);
            if (air.Pogos == 5 && Hero.Crest == "Wanderer") Give(Bonuses.OldHabits, s);
            // PogoEnemies is a set, so repeated pogos on one enemy count once; Stairway needs
            // three different enemies.
            if (!air.Stairway && air.PogoEnemies.Count >= 3) { air.Stairway = true; Give(Bonuses.Stairway, s); }
        }

        /// <summary>
        /// Sentinel for no time yet. Now - Never is positive infinity, so every "within X seconds"
        /// test fails and every "at least X seconds" test passes until a real time is stored.
        /// </summary>
        private const float Never = float.NegativeInfinity;
        /// <summary>
        /// Set only by OnGlideEnded after a matching OnGlideStarted.
        /// </summary>
        private float lastGlideEnd = Never;

        private void GlideAttack(HitEvent hit)
        {
            // An airborne attack within 0.3 s of a glide ending stamps the series with that
            // glide's end time. DrifterKill pays once per stamped glide by comparing DrifterPaid
            // with it.
            if (air != null && !Hero.OnGround && hit.Kind != AttackKind.Other && Now - lastGlideEnd <= 0.3f)
                air.GlideAttack = lastGlideEnd;
        }

        private void DrifterKill(Scoring s)
        {
            if (air == null || Hero.OnGround || air.GlideAttack == Never || air.DrifterPaid == air.GlideAttack) return;
            air.DrifterPaid = air.GlideAttack;
            Give(Bonuses.Drifter, s);
        }

        private void AirKill(Scoring s)
        {
            // Kills count toward Sky High only while HeightTracker reports the hero airborne, and
            // the bonus pays once per series, at the third kill.
            if (air == null || !Height.Airborne(Now)) return;
            air.Kills++;
            if (air.Kills == 3 && !air.SkyHigh) { air.SkyHigh = true; Give(Bonuses.SkyHigh, s); }
        }

        // The boss in front of us, and what we've done to it without being hit — Flawless Victory is kept or forfeit when the boss falls over or goes away.
        private BossFight boss;
        /// <summary>
        /// Rage kill count and the Rip And Tear flag are reset each time the hero enters rage;
        /// hexedGiven is reset at each OnBindStarted.
        /// </summary>
        private int rageKills;
        private bool ripAndTearGiven;
        private bool hexedGiven;

        /// <summary>
        /// Per-fight record. Hit marks a live hit on the boss, Damaged marks that the hero was hurt
        /// during the fight, and the Killed group describes the blow EndBossFight judges.
        /// </summary>
        private sealed class BossFight
        {
            public string Key;
            public bool Damaged;
            public bool Hit;
            public bool Killed;
            public float KilledAt = Never;
            public HitEvent FinalBlow;
            public int RankAtBlow = -1;
            public bool Riposte;
            public bool EnGarde;
            public bool WatchYourStep;
            public bool Healed;
        }

        // ——— Feeds from the hooks ———

        public void OnBossTitle(float now, EnemyInfo enemy)
        {
            Now = now;
            if (enemy == null) return;
            // The same BossKey showing its title again clears Killed, so an earlier kill no longer
            // counts as final and TickBoss will not end the fight.
            if (boss != null && boss.Key == enemy.BossKey) { boss.Killed = false; return; }
            // A new boss after a kill settles the old fight first; a new boss without a kill
            // simply replaces the record and nothing is paid.
            if (boss != null && boss.Killed) EndBossFight();
            boss = new BossFight { Key = enemy.BossKey };
        }

        public void OnBossDeath(float now)
        {
            Now = now;
            // A death report pays only if the boss took at least one live hit or was already
            // marked killed.
            if (boss != null && (boss.Killed || boss.Hit)) EndBossFight();
        }

        private void BossHit(HitEvent hit, Scoring s)
        {
            if (boss == null || !hit.Enemy.IsBoss) return;
            // Until the kill, every hit on the boss becomes the candidate final blow, together
            // with the current rank and whether it came within 1 s of a clash. This lets a boss
            // that dies without a recorded kill still be judged.
            if (!boss.Killed)
            {
                boss.Hit = true;
                boss.FinalBlow = hit;
                boss.RankAtBlow = Meter.Rank;
                boss.Riposte = Now - lastClash <= 1f;
            }
            // Watch Your Step pays once per fight, for a tool hit from "Tack".
            if (boss.WatchYourStep || hit.Kind != AttackKind.Tool || hit.Tool != "Tack") return;
            boss.WatchYourStep = true;
            Give(Bonuses.WatchYourStep, s);
        }

        private void BossClash(EnemyInfo enemy)
        {
            // En Garde pays once per fight, and only for boss keys that BossBonuses.IsLace
            // accepts.
            if (boss == null || enemy == null || !enemy.IsBoss || boss.EnGarde || !BossBonuses.IsLace(boss.Key)) return;
            boss.EnGarde = true;
            Give(Bonuses.EnGarde, Peek(null, true));
        }

        /// <summary>
        /// rankBefore is read in Kill before the kill bonus is paid, so Showstopper judges the rank
        /// before the kill pushed the meter.
        /// </summary>
        private void BossKill(HitEvent hit, int rankBefore, bool riposte)
        {
            if (boss == null || !hit.Enemy.IsBoss) return;
            boss.Killed = true;
            boss.KilledAt = Now;
            boss.FinalBlow = hit;
            boss.RankAtBlow = rankBefore;
            boss.Riposte = riposte;
        }

        private void BossDamaged()
        {
            if (boss != null && !boss.Killed) boss.Damaged = true;
        }

        private void TickBoss()
        {
            // A killed boss whose title does not reappear within 8 s is settled here.
            if (boss != null && boss.Killed && Now - boss.KilledAt >= 8f) EndBossFight();
        }

        /// <summary>
        /// Leaving the scene settles a killed boss; an unkilled one is dropped with no pay.
        /// </summary>
        private void BossSceneChanged()
        {
            if (boss != null && boss.Killed) EndBossFight();
            boss = null;
        }

        /// <summary>
        /// Every path into this method has Killed or Hit set, so FinalBlow holds a real hit. boss
        /// is cleared before paying, and every payout is flat.
        /// </summary>
        private void EndBossFight()
        {
            var fight = boss;
            boss = null;
            var finalBlow = fight.FinalBlow;
            GiveFlat(BossBonuses.WinFor(fight.Key));
            if (!fight.Damaged) GiveFlat(Bonuses.FlawlessVictory);
            // Showstopper needs the rank at the final blow to equal the peak rank.
            if (fight.RankAtBlow == StyleMeter.PeakRank) GiveFlat(Bonuses.Showstopper);
            if (finalBlow.Kind == AttackKind.Tool || finalBlow.Kind == AttackKind.Skill) GiveFlat(Bonuses.Jackpot);
            // Great Enemy Felled pays for a final blow within 1 s of a clash, or for a final-blow
            // skill named "Parry".
            if (fight.Riposte || (finalBlow.Kind == AttackKind.Skill && finalBlow.Tool == "Parry"))
                GiveFlat(Bonuses.GreatEnemyFelled);
            if (fight.Key == "PINSTRESS" && finalBlow.Kind == AttackKind.NeedleCharge)
                GiveFlat(Bonuses.StudentBecomesTheMaster);
            if (fight.Key == "FIRST_WEAVER" && !fight.Healed) GiveFlat(Bonuses.Unforgiven);
        }

        // ——— The combo itself ———

        private float lastNeedleAt = Never, lastPogoAt = Never, lastToolAt = Never, lastSkillAt = Never;
        /// <summary>
        /// Time of the last Medley payout; a new Medley needs all five ingredients again after it.
        /// </summary>
        private float medleyAt = Never;
        /// <summary>
        /// The lastClash value already paid for Set Piece, so each clash pays it only once.
        /// </summary>
        private float setPieceClash = Never;
        /// <summary>
        /// Up to four recent beat times and their attack kinds, kept index for index in step.
        /// </summary>
        private readonly List<float> beatTimes = new List<float>();
        private readonly List<AttackKind> beatKinds = new List<AttackKind>();
        /// <summary>
        /// Flat bonuses queued by OnRankChanged and paid by Flush.
        /// </summary>
        private readonly Queue<BonusDef> pendingFlat = new Queue<BonusDef>();
        /// <summary>
        /// Set when the meter leaves combo; Tick resets Threads 10 s later.
        /// </summary>
        private float comboEndedAt = Never;
        /// <summary>
        /// Last time Give added a positive total; Tick holds off draining until Tuning.DrainDelay
        /// has passed since it.
        /// </summary>
        private float lastPointsAt = Never;

        private void ComboHit(HitEvent hit)
        {
            // Down hits do not count as the needle ingredient of Medley; the pogo ingredient comes
            // from Pogo instead.
            if (hit.Kind == AttackKind.Tool) lastToolAt = Now;
            else if (hit.Kind == AttackKind.Skill) lastSkillAt = Now;
            else if (Attacks.IsNeedle(hit.Kind) && hit.Kind != AttackKind.NeedleDown) lastNeedleAt = Now;
            Medley(hit.Enemy.IsBoss);
            OnBeat(hit);
        }

        private void Medley(bool vsBoss)
        {
            // Each ingredient must be strictly newer than both 5 s ago and the last Medley.
            // Example: with the last Medley at 12 and Now at 14, all five must fall after 12, not
            // after 9.
            var since = Math.Max(Now - 5f, medleyAt);
            if (lastNeedleAt <= since || lastPogoAt <= since || lastToolAt <= since || lastSkillAt <= since || lastClash <= since) return;
            medleyAt = Now;
            Give(Bonuses.Medley, Peek(null, vsBoss));
        }

        /// <summary>A clash, then a pogo, then a kill, all inside the window. Once per clash.</summary>
        private void SetPiece(bool vsBoss)
        {
            // Called from StateKill, so the kill is the third step. The pogo must come at or after
            // the clash, and both must fall within 2 s of the clash.
            if (Now - lastClash > 2f || lastPogoAt < lastClash || setPieceClash == lastClash) return;
            setPieceClash = lastClash;
            Give(Bonuses.SetPiece, Peek(null, vsBoss));
        }

        private bool womboGiven;

        /// <summary>A clash, a pogo, a skill and a tool all inside three seconds, paid once per kill run.</summary>
        private void WomboCombo(Scoring s)
        {
            // Reached from MultiKill at the fourth and later kills of a run; womboGiven is cleared
            // when a new run starts.
            var since = Now - 3f;
            if (womboGiven || lastClash < since || lastPogoAt < since || lastSkillAt < since || lastToolAt < since) return;
            womboGiven = true;
            Give(Bonuses.WomboCombo, s);
        }

        private void OnBeat(HitEvent hit)
        {
            // A hit less than 0.1 s after the last beat is ignored, so a multi-hit swing counts as
            // one beat.
            if (beatTimes.Count > 0 && Now - beatTimes[beatTimes.Count - 1] < 0.1f) return;
            beatTimes.Add(Now);
            beatKinds.Add(hit.Kind);
            if (beatTimes.Count > 4) { beatTimes.RemoveAt(0); beatKinds.RemoveAt(0); }
            if (beatTimes.Count < 4) return;
            var gap = (beatTimes[3] - beatTimes[0]) / 3f;
            // Pays when the mean gap of the last four beats is between 0.45 and 1.5 s, at least
            // two attack kinds appear, and each gap is within 0.05 s of the mean. Example: 10.0,
            // 10.6, 11.2, 11.8 gives a gap of 0.6 and pays; 10.0, 10.5, 11.2, 11.8 fails because
            // the first gap is 0.1 off.
            if (gap < 0.45f || gap > 1.5f || beatKinds.Distinct().Count() < 2) return;
            for (var i = 1; i < 4; i++) if (Math.Abs(beatTimes[i] - beatTimes[i - 1] - gap) > 0.05f) return;
            // Clearing the lists means the next payout needs four fresh beats.
            beatTimes.Clear();
            beatKinds.Clear();
            Give(Bonuses.OnBeat, Peek(null, hit.Enemy.IsBoss));
        }

        private void ObserveCrest(HeroState was)
        {
            // Entering rage restarts the rage kill count and Rip And Tear, even outside a combo;
            // Beast Mode itself needs a combo.
            if (Hero.InRage && !was.InRage)
            {
                rageKills = 0;
                ripAndTearGiven = false;
                if (Meter.InCombo) Give(Bonuses.BeastMode, Peek(null, false));
            }
            // Only a rise in HunterStage under an unchanged crest pays, so switching crest pays
            // nothing; stage 2 or higher pays Apex Predator.
            if (Meter.InCombo && Hero.Crest == was.Crest && Hero.HunterStage > was.HunterStage)
                Give(Hero.HunterStage >= 2 ? Bonuses.ApexPredator : Bonuses.TheHuntIsOn, Peek(null, false));
        }

        private void CrestHit(HitEvent hit, Scoring s)
        {
            // Hexed pays once per bind, for a Witch-crest hit from a bind that did not kill.
            if (Hero.Crest != "Witch" || !hit.FromBind || hit.Killed || hexedGiven) return;
            hexedGiven = true;
            Give(Bonuses.Hexed, s);
        }

        /// <summary>
        /// late marks a death reported after the hit through OnEnemyDied. Rage then relies on the
        /// hit's own flag, and Reaper mode is skipped, because the hero's current state may no
        /// longer match the kill.
        /// </summary>
        private void CrestKill(HitEvent hit, Scoring s, bool late)
        {
            if (hit.HunterCombo) Give(Bonuses.Trophy, s);
            if (hit.RageHit || (!late && Hero.InRage))
            {
                Give(Bonuses.Bloodlust, s);
                // Rip And Tear pays once per rage, at the third rage kill.
                if (++rageKills >= 3 && !ripAndTearGiven)
                {
                    ripAndTearGiven = true;
                    Give(Bonuses.RipAndTear, s);
                }
            }
            if (!late && Hero.InReaperMode) Give(Bonuses.DontFearTheReaper, s);
            if (Hero.Crest == "Spell" && hit.Kind == AttackKind.Skill) Give(Bonuses.Spellbound, s);
            if (Hero.Crest == "Cursed") Give(Bonuses.CursedBlade, s);
            if (Hero.Crest == "Cloakless") Give(Bonuses.NoCloakNoProblem, s);
            if (Hero.Crest == "Toolmaster" && hit.Kind == AttackKind.NeedleDash)
            {
                // Pierce The Heavens needs a single Toolmaster dash swing to kill exactly two
                // enemies; the kill count lives on the Swing record.
                var swing = SwingOf(hit);
                if (swing != null && ++swing.Kills == 2)
                    Give(Bonuses.PierceTheHeavens, s);
            }
        }

        // What each enemy has taken, and when it last took anything.
        private readonly Dictionary<int, EnemyRecord> enemies = new Dictionary<int, EnemyRecord>();

        // The swings in flight, and the kill run we're on.
        private readonly Dictionary<int, Swing> swings = new Dictionary<int, Swing>();
        /// <summary>
        /// Needle hit time and count for Needlework; OnHeroDamaged also breaks the streak.
        /// </summary>
        private float lastNeedleHit = Never;
        private int needleStreak;
        /// <summary>
        /// Kill run for Duet, Trio and Choir: kills within 0.5 s of the previous kill extend it.
        /// </summary>
        private float lastKill = Never;
        private int multiKills;
        /// <summary>
        /// Last dash slash and its swing. animationCancelGiven starts true, so nothing pays before
        /// the first dash.
        /// </summary>
        private float lastDashSlash = Never;
        private int lastDashSwing;
        private bool animationCancelGiven = true;

        // Whoever we last clashed with — the first hit back on them, inside the window, is Counterpoint.
        private readonly List<float> clashes = new List<float>();
        /// <summary>
        /// Times the hero was hurt in the last 5 s, for Git Gud.
        /// </summary>
        private readonly List<float> hurts = new List<float>();
        private float lastClash = Never;
        private int lastClashEnemy;
        /// <summary>
        /// True when no Counterpoint is armed; OnClash arms it only for a clash with a known enemy.
        /// </summary>
        private bool counterpointGiven = true;
        /// <summary>
        /// deflecting marks a Deflect run in progress, and deflectCount is its length.
        /// </summary>
        private bool deflecting;
        private int deflectCount;
        private float lastTauntBonus = Never;
        /// <summary>
        /// A graze waits 0.6 s in pendingGraze before paying; lastGraze enforces a 1.5 s gap
        /// between paid grazes.
        /// </summary>
        private float lastGraze = Never;
        private float pendingGraze = Never;
        private bool pendingGrazeBoss;

        /// <summary>Pay the streaks, the meter drain, and the silk reward — called every frame.</summary>
        public void Tick(float now, float dt, bool drainActive)
        {
            Now = now;
            if (drainActive && Meter.InCombo)
            {
                // Draining waits Tuning.DrainDelay after the last points, except at peak rank,
                // where the meter always drains.
                if (now - lastPointsAt >= Tuning.DrainDelay || Meter.Rank == StyleMeter.PeakRank) Meter.Drain(dt);
                Threads.Recover(dt);
                TickStreaks();
                TickSilkReward(dt);
            }
            // comboEndedAt starts at Never, so until a combo has ended this test is true and
            // Threads.Reset runs on every frame outside a combo.
            if (!Meter.InCombo && now - comboEndedAt >= 10f) Threads.Reset();
            // These steps run every frame, whether or not drain is active: grazes, boss timeout,
            // feed expiry, and a Flush for anything queued.
            TickGraze();
            TickBoss();
            Feed.Expire(now);
            Flush();
        }

        /// <summary>Reads the hero's state once a frame.</summary>
        public void Observe(float now, HeroState hero)
        {
            Now = now;
            // The old state is captured before it is replaced, so the helpers below can compare
            // was with Hero.
            var was = Hero;
            Hero = hero;
            // Height is updated first, so ObserveAir's Height.Airborne check sees this frame.
            Height.Observe(now, hero.OnGround, hero.OnWall);
            ObserveRun();
            ObserveAir();
            ObserveHealth(was);
            ObserveCrest(was);
            Flush();
        }

        public void OnSceneChanged()
        {
            // Scene-bound state is dropped here, while the combo, the air series and the streak
            // timers are kept.
            BossSceneChanged();
            ClearEnemyState();
            enemies.Clear();
            swings.Clear();
            uses.Clear();
            arenaActive = false;
        }

        private Scoring Begin(string source, bool vsBoss)
        {
            // Every scored action counts toward Untouchable and, while airborne in a series,
            // toward that series' action count. Height.Take is the read that Peek avoids.
            untouchableActions++;
            if (air != null && Height.Airborne(Now)) air.Actions++;
            return new Scoring
            {
                Source = source,
                Thread = source == null ? 1 : Threads.Multiplier(source),
                Height = Height.Take(Now),
                Boss = vsBoss ? Tuning.BossMultiplier : 1,
            };
        }

        /// <summary>Like Begin, but counts no action and leaves the height bonus in place.</summary>
        private Scoring Peek(string source, bool vsBoss) => new Scoring
        {
            Source = source,
            Thread = source == null ? 1 : Threads.Multiplier(source),
            Height = Height.Current(Now),
            Boss = vsBoss ? Tuning.BossMultiplier : 1,
        };

        private void Give(BonusDef bonus, Scoring s, float? points = null, int chainCount = 0)
        {
            // A disabled bonus pays nothing, raises nothing and does not flush.
            if (!Settings.IsEnabled(bonus.Name)) return;
            // Scaling chooses the multipliers: Action uses thread, height and boss; Flat uses
            // none; any other value uses height and boss only.
            var thread = bonus.Scaling == Scaling.Action ? s.Thread : 1f;
            var height = bonus.Scaling == Scaling.Flat ? 1 : s.Height;
            var boss = bonus.Scaling == Scaling.Flat ? 1 : s.Boss;
            // Silent bonuses are scaled by Tuning.SilentScale and skip the feed, but Awarded still
            // reports them.
            var raw = (points ?? bonus.Points) * (bonus.Silent ? Tuning.SilentScale : 1);
            // Example: 10 points with Action scaling, thread 0.8, height 1.5, boss 1.2 and a
            // settings multiplier of 1 gives 10 × 0.8 × 1.5 × 1.2 = 14.4.
            var total = raw * thread * height * boss * Settings.PointsMultiplier;
            Meter.Add(total);
            // A zero or negative total does not postpone the drain.
            if (total > 0) lastPointsAt = Now;
            if (!bonus.Silent)
            {
                // A positive chainCount makes the feed show a count; 0 means a plain entry.
                if (chainCount > 0) Feed.PushChain(bonus.Name, chainCount, total, Now, bonus.Weight);
                else Feed.Push(bonus.Name, total, Now, bonus.Weight);
            }
            Awarded?.Invoke(new Award
            {
                Time = Now,
                Name = bonus.Name,
                Silent = bonus.Silent,
                Source = s.Source,
                Base = raw,
                Thread = thread,
                Height = height,
                Boss = boss,
                Total = total,
            });
            // Pays anything OnRankChanged queued while Meter.Add moved the rank, after this award
            // is complete.
            Flush();
        }

        /// <summary>
        /// Source is null, so Wear ignores flat awards and the thread multiplier is 1.
        /// </summary>
        private static readonly Scoring FlatScoring = new Scoring { Thread = 1, Height = 1, Boss = 1 };

        /// <summary>A bonus paid with no multipliers.</summary>
        private void GiveFlat(BonusDef bonus, int chainCount = 0) => Give(bonus, FlatScoring, chainCount: chainCount);

        /// <summary>Bonuses reached while the meter changes rank are paid once the current award ends.</summary>
        private void Queue(BonusDef bonus) => pendingFlat.Enqueue(bonus);

        private bool flushing;

        private void Flush()
        {
            // Give calls Flush, so the GiveFlat in this loop re-enters it. The flag makes that
            // inner call return at once, and the outer loop keeps dequeuing, including bonuses
            // queued meanwhile.
            if (flushing) return;
            flushing = true;
            try { while (pendingFlat.Count > 0) GiveFlat(pendingFlat.Dequeue()); }
            finally { flushing = false; }
        }

        private void Wear(Scoring s, float wear)
        {
            // Only attributed sources with positive wear are charged. The last argument is true
            // only when the boss multiplier for this scoring exceeded 1.
            if (s.Source != null && wear > 0) Threads.Use(s.Source, wear, s.Boss > 1);
        }

        private int dominoCount;

        private void NamedKill(HitEvent hit, Scoring s)
        {
            // The per-species and per-flag kill bonuses stack; one kill can pay several of them.
            var species = hit.Enemy.Species;
            if (!hit.Enemy.IsBoss && species != null && Species.BigGame.Contains(species)) Give(Bonuses.BigGame, s);
            if (species == "WHITE_PALACE_FLY") Give(Bonuses.WhitePalace, s);
            if (hit.Thief) Give(Bonuses.StopThief, s);
            if (hit.Exposed) Give(Bonuses.CaughtOffGuard, s);
            if (hit.Lured) Give(Bonuses.Peekaboo, s);
            if (hit.SongId > 0)
            {
                Give(Bonuses.SwanSong, s);
                // TryGetValue leaves 0 for a new song. Standing Ovation pays once per SongId, at
                // its third kill, because ovationSongs.Add returns false afterwards.
                songKills.TryGetValue(hit.SongId, out var killsSoFar);
                songKills[hit.SongId] = killsSoFar + 1;
                if (killsSoFar + 1 >= 3 && ovationSongs.Add(hit.SongId))
                    Give(Bonuses.StandingOvation, Peek(null, hit.Enemy.IsBoss));
            }
            if (species != null && Species.Explosive.Contains(species)) DominoLink(hit.Enemy);
        }

        private void DominoLink(EnemyInfo enemy)
        {
            // A link more than 1.5 s after the previous one restarts the count. The bonus pays
            // only at exactly the third link in combo. Example: links at 2.0, 3.0 and 4.2 pay;
            // links at 2.0 and 3.6 restart the count at 3.6.
            if (Now - lastDomino > 1.5f) dominoCount = 0;
            lastDomino = Now;
            if (++dominoCount == 3 && Meter.InCombo) Give(Bonuses.DominoEffect, Peek(null, enemy.IsBoss));
        }

        /// <summary>World deaths that aren't us — explosive enemies blown up count toward the Domino Effect.</summary>
        private void WorldDeath(EnemyInfo enemy, DeathCause cause)
        {
            // Only explosion deaths of species listed as explosive link the chain.
            if (cause.Hazard == Hazard.Explosion && enemy.Species != null && Species.Explosive.Contains(enemy.Species))
                DominoLink(enemy);
        }

        /// <summary>Once per enemy: a clash that was a parry counter, or one with a species known to parry.</summary>
        private void ParryThis(EnemyInfo enemy, bool parryCounter, Scoring s)
        {
            // parriedBy limits this to one payout per enemy id until the next scene change.
            if (enemy != null && ((parryCounter || (enemy.Species != null && Species.Parriers.Contains(enemy.Species))) && parriedBy.Add(enemy.Id)))
                Give(Bonuses.ParryThis, s);
        }

        public void OnEnemyStunned(float now, EnemyInfo enemy)
        {
            Now = now;
            // Staggered pays only for bosses, and only in combo.
            if (enemy != null && enemy.IsBoss && Meter.InCombo) Give(Bonuses.Staggered, Begin(null, true));
        }

        public void OnEnemyFell(float now, EnemyInfo enemy)
        {
            Now = now;
            // This Is Sparta pays once per enemy per scene, through fellIn.
            if (enemy == null || !Meter.InCombo || !fellIn.Add(enemy.Id)) return;
            Give(Bonuses.ThisIsSparta, Begin(null, enemy.IsBoss));
        }

        public void OnBossHealed(float now, EnemyInfo enemy)
        {
            Now = now;
            // Healed blocks Unforgiven when the fight ends.
            if (boss != null && enemy != null && enemy.IsBoss) boss.Healed = true;
        }

        public void OnBindBroken(float now, EnemyInfo enemy)
        {
            Now = now;
            // Bind Breaker pays for any enemy while in combo, with the boss multiplier when the
            // enemy is a boss.
            if (enemy != null && Meter.InCombo) Give(Bonuses.BindBreaker, Begin(null, enemy.IsBoss));
        }

        // Per-enemy records for bonuses paid once per enemy — cleared on every scene change.
        private readonly Dictionary<int, int> songKills = new Dictionary<int, int>();
        private readonly HashSet<int> ovationSongs = new HashSet<int>();
        private readonly HashSet<int> parriedBy = new HashSet<int>();
        private readonly HashSet<int> fellIn = new HashSet<int>();
        private float lastDomino = Never;

        /// <summary>
        /// lastDomino is left alone; DominoLink's 1.5 s window restarts the count by itself.
        /// </summary>
        private void ClearEnemyState()
        {
            songKills.Clear(); ovationSongs.Clear(); parriedBy.Clear(); fellIn.Clear(); dominoCount = 0;
        }

        /// <summary>The engine's one entry for a hit on an enemy.</summary>
        public void OnHit(HitEvent hit)
        {
            // Order matters here: the enemy record and glide stamp are updated first, then the
            // base hit bonus is paid, then streaks and pairing are checked, and the kill comes
            // last, so kill bonuses see a record that already includes this hit.
            Now = hit.Time;
            var source = SourceOf(hit.Kind, hit.Tool);
            var s = Begin(source, hit.Enemy.IsBoss);
            var record = RecordOf(hit.Enemy);
            // Families gather per enemy for Arsenal; an unattributed hit adds none.
            if (source != null) record.Families.Add(FamilyOf(source));
            if (hit.Kind == AttackKind.Tool && Tools.IsPin(hit.Tool)) record.PinHits++;
            record.LastHit = hit;
            record.LastHitAt = Now;
            GlideAttack(hit);

            var points = HitPoints(hit, s);
            if (Attacks.IsNeedle(hit.Kind))
            {
                SwingHit(hit, s);
                Needlework(s);
                AnimationCancel(hit, s);
            }
            if (hit.Kind == AttackKind.NeedleDown) DownHit(hit.Enemy);
            if (hit.Kind == AttackKind.ClawlinePull) record.LastPullAt = Now;
            // Counterpoint pays for the first hit on the clashed enemy within 0.5 s, once per
            // clash.
            if (!counterpointGiven && hit.Enemy.Id == lastClashEnemy && Now - lastClash <= 0.5f)
            {
                counterpointGiven = true;
                Give(Bonuses.Counterpoint, s);
            }
            if (hit.Crit && !hit.Killed) Give(Bonuses.WanderersLuck, s);
            UseHit(hit, s);
            CrestHit(hit, s);
            TrickHit(hit, s, record);
            BossHit(hit, s);
            ComboHit(hit);
            if (hit.Killed)
            {
                Kill(hit, s, record, late: false);
                // A kill adds 0.5 wear to the hit's own value; a killing side slash wears 0.4 +
                // 0.5 = 0.9.
                points += .5f;
            }
            Wear(s, points);
        }

        /// <summary>
        /// Pays the per-hit bonus and returns the wear charged to the hit's source. Other pays
        /// nothing and wears nothing.
        /// </summary>
        private float HitPoints(HitEvent hit, Scoring s)
        {
            switch (hit.Kind)
            {
                case AttackKind.NeedleDown:
                    Give(Bonuses.Pogo, s);
                    return .3f;
                case AttackKind.Clawline:
                    Give(Bonuses.Hooked, s);
                    return .6f;
                case AttackKind.ClawlinePull:
                    Give(Bonuses.ClawlinePull, s);
                    return .6f;
                case AttackKind.Skill:
                    Give(Bonuses.SkillHit, s);
                    return .75f;
                case AttackKind.Tool:
                    Give(Bonuses.ToolHit, s);
                    return .6f;
                case AttackKind.Other:
                    return 0;
                default: // side, up, dash, charge, special
                    // The needle bonus depends on whether the hero is on the ground at the moment
                    // of the hit.
                    Give(Hero.OnGround ? Bonuses.NeedleGround : Bonuses.NeedleAir, s);
                    return .4f;
            }
        }

        /// <summary>
        /// Shared by live kills from OnHit and by late ones replayed from OnEnemyDied; the late
        /// flag skips the checks that depend on the hero's current state.
        /// </summary>
        private void Kill(HitEvent hit, Scoring s, EnemyRecord record, bool late)
        {
            var rankBefore = Meter.Rank;
            // Riposte is a live kill within 1 s of a clash or parry.
            var riposte = !late && Now - lastClash <= 1f;
            var type = KillType(hit, late);
            Give(type, s);
            if (!late)
            {
                StateKill(hit, s, record, type, riposte);
                TrickKill(hit, s);
            }
            ElementKill(hit, record, s, late);
            EnemyKill(hit, s);
            CrestKill(hit, s, late);
            UseKill(hit, s);
            Arsenal(record, s);
            MultiKill(s);
            KillStreak();
            ExplosionKill(hit);
            LightningKill(hit);
            if (!late) AirKill(s);
            BossKill(hit, rankBefore, riposte);
            // The record is removed so a reused id starts clean.
            enemies.Remove(hit.Enemy.Id);
        }

        private void StateKill(HitEvent hit, Scoring s, EnemyRecord record, BonusDef type, bool riposte)
        {
            if (type == Bonuses.Uppercut || type == Bonuses.Shoryuken)
                if (Random() < 0.05f) Give(Bonuses.Toasty, s);
            var airborne = !Hero.OnGround;
            if (airborne && hit.Kind != AttackKind.NeedleDown) Give(Bonuses.Airshot, s);
            // Critical Hit needs an airborne side or up slash while falling faster than 0.5.
            if (airborne && (hit.Kind == AttackKind.NeedleSide || hit.Kind == AttackKind.NeedleUp) && Hero.VelocityY < -.5f)
                Give(Bonuses.CriticalHit, s);
            // Clean Cut is a one-hit kill from full health on an enemy with at least 40 max hp.
            if (hit.Enemy.MaxHp >= 40 && hit.HpBefore >= hit.Enemy.MaxHp) Give(Bonuses.CleanCut, s);
            // Overstitched needs at least 30 damage and at least twice the remaining hp. Example:
            // 40 damage on 18 hp pays; 40 damage on 25 hp does not.
            if (hit.Damage >= 30 && hit.Damage >= 2 * hit.HpBefore) Give(Bonuses.Overstitched, s);
            if (hit.Taunted) Give(Bonuses.InsultToInjury, s);
            if (hit.Crit) Give(Bonuses.LuckyStrike, s);
            if (Hero.Health == 1) Give(Bonuses.LastStand, s);
            if (riposte) Give(Bonuses.Riposte, s);
            // Get Over Here needs a pull on this enemy within 1 s, with the kill itself made by
            // something other than the pull.
            if (hit.Kind != AttackKind.ClawlinePull && Now - record.LastPullAt <= 1f) Give(Bonuses.GetOverHere, s);
            if (Now - lastSpring <= 1f) Give(Bonuses.Springboard, s);
            if (Now - lastDownDash <= 0.5f) Give(Bonuses.DiveBomb, s);
            if (Now - lastWallJump <= 0.5f) Give(Bonuses.OffTheWall, s);
            if (airborne && air != null && air.DoubleJumped) Give(Bonuses.SecondWind, s);
            DrifterKill(s);
            if (record.PinHits >= 3) Give(Bonuses.Pincushion, s);
            if (hit.Kind == AttackKind.Tool && hit.Tool == "Straight Pin" && hit.Distance >= 12f)
                Give(Bonuses.PinPoint, s);
            // A far skill kill pays Vengeful Spirit under the Spell crest and Hadouken otherwise;
            // Parry is excluded.
            if (hit.Kind == AttackKind.Skill && hit.Tool != "Parry" && hit.Distance >= 10f)
                Give(Hero.Crest == "Spell" ? Bonuses.VengefulSpirit : Bonuses.Hadouken, s);
            SetPiece(hit.Enemy.IsBoss);
        }

        private BonusDef KillType(HitEvent hit, bool late)
        {
            // A Witch bind kill is Rooted whatever attack kind it carries.
            if (Hero.Crest == "Witch" && hit.FromBind) return Bonuses.Rooted;
            switch (hit.Kind)
            {
                case AttackKind.NeedleUp:
                    // Shoryuken needs a live kill while airborne and rising faster than 0.5; late
                    // kills always fall back to Uppercut.
                    return late || Hero.OnGround || !(Hero.VelocityY > .5f) ? Bonuses.Uppercut : Bonuses.Shoryuken;
                case AttackKind.NeedleDown:
                    // Death From Above needs a live kill after at least 1.5 s of continuous fall.
                    return late || !(FallTime >= 1.5f) ? Bonuses.PinDrop : Bonuses.DeathFromAbove;
                case AttackKind.NeedleDash:
                    return Hero.Crest == "Toolmaster" ? Bonuses.DrillBit : Bonuses.DashSlash;
                case AttackKind.NeedleCharge:
                    return late || Hero.OnGround ? Bonuses.GreatSlash : Bonuses.Suspended;
                case AttackKind.ClawlinePull:
                    return Bonuses.ReeledIn;
                case AttackKind.Skill:
                    return Bonuses.SkillKill(hit.Tool) ?? Bonuses.Kill;
                case AttackKind.Tool:
                    // A tool kill with no named bonus falls back on its damage flags.
                    return Bonuses.ToolKill(hit.Tool) ?? FlagKill(hit.Flags);
                case AttackKind.NeedleSide:
                    return Hero.Crest == "Witch" ? Bonuses.Whiplash : Bonuses.Kill;
                default:
                    return Bonuses.Kill;
            }
        }

        /// <summary>
        /// Shredding is checked first, so a hit carrying both flags counts as Shredded.
        /// </summary>
        private static BonusDef FlagKill(DamageFlags flags) =>
            (flags & DamageFlags.Shredding) != 0 ? Bonuses.Shredded
            : (flags & DamageFlags.Spearing) != 0 ? Bonuses.Impaled
            : Bonuses.Kill;

        private void ElementKill(HitEvent hit, EnemyRecord record, Scoring s, bool late)
        {
            // Seared pays for fire or searing damage; otherwise Flambé pays when fire tick damage
            // reached this enemy within 1.5 s.
            if (hit.Element == Element.Fire || (hit.Flags & DamageFlags.Searing) != 0) Give(Bonuses.Seared, s);
            else if (Now - record.BurningAt <= 1.5f) Give(Bonuses.Flambe, s);
            if (hit.Element == Element.Poison) Give(Bonuses.Toxic, s);
            // Late lightning kills pay Live Wire instead of Shocking.
            if (hit.Element == Element.Lightning) Give(late ? Bonuses.LiveWire : Bonuses.Shocking, s);
            if (hit.Explosion) Give(Bonuses.Kaboom, s);
        }

        private void EnemyKill(HitEvent hit, Scoring s)
        {
            if (hit.Enemy.Large && !hit.Enemy.IsBoss) Give(Bonuses.BigKill, s);
            // A flying kill from either Curve Claws tool is a Clay Pigeon, and any other flying
            // kill is Wingclipped.
            if (hit.Enemy.Flying) Give(
                hit.Kind == AttackKind.Tool && (hit.Tool == "Curve Claws" || hit.Tool == "Curve Claws Upgraded")
                    ? Bonuses.ClayPigeon : Bonuses.Wingclipped, s);
            if (hit.Enemy.BlackThreaded) Give(Bonuses.Severed, s);
            NamedKill(hit, s);
        }

        private void Arsenal(EnemyRecord record, Scoring s)
        {
            // Counts distinct families used on this enemy. Needle routes share one family, while
            // each tool and skill is its own. Example: a needle slash, a tool and a skill give 3,
            // which pays Patchwork.
            switch (record.Families.Count)
            {
                case var n when n >= 4: Give(Bonuses.Tapestry, s); break;
                case 3: Give(Bonuses.Patchwork, s); break;
                case 2: Give(Bonuses.MixedMedia, s); break;
            }
        }

        private void MultiKill(Scoring s)
        {
            // Example: kills at 1.0, 1.4 and 1.8 pay Duet, then Trio. A fourth kill by 2.3 pays
            // Choir, and so does every kill after it in the run.
            multiKills = Now - lastKill <= 0.5f ? multiKills + 1 : 1;
            lastKill = Now;
            // A new run allows Wombo Combo again.
            if (multiKills == 1) womboGiven = false;
            if (multiKills == 2) Give(Bonuses.Duet, s);
            else if (multiKills == 3) Give(Bonuses.Trio, s);
            else if (multiKills >= 4) { Give(Bonuses.Choir, s, chainCount: multiKills); WomboCombo(s); }
        }

        private void SwingHit(HitEvent hit, Scoring s)
        {
            var swing = SwingOf(hit);
            // Distinct enemies per swing: the second pays Two Birds and the third pays Crowd
            // Control, or Harvest under the Reaper crest.
            if (swing == null || !swing.Enemies.Add(hit.Enemy.Id)) return;
            if (swing.Enemies.Count == 2) Give(Bonuses.TwoBirds, s);
            else if (swing.Enemies.Count == 3) Give(Hero.Crest == "Reaper" ? Bonuses.Harvest : Bonuses.CrowdControl, s);
        }

        private Swing SwingOf(HitEvent hit)
        {
            // SwingId 0 means the swing is not tracked.
            if (hit.SwingId == 0) return null;
            // A record older than 0.15 s is replaced, so a reused SwingId starts fresh.
            if (!swings.TryGetValue(hit.SwingId, out var s) || Now - s.Time > 0.15f)
                swings[hit.SwingId] = s = new Swing { Time = Now };
            return s;
        }

        private void Needlework(Scoring s)
        {
            // The streak breaks after a 2 s gap, and OnHeroDamaged also resets it. It pays at
            // every tenth hit, with the chain count in tens.
            if (Now - lastNeedleHit > 2f) needleStreak = 0;
            lastNeedleHit = Now;
            if (++needleStreak % 10 == 0)
                Give(Bonuses.Needlework, s, chainCount: needleStreak / 10);
        }

        /// <summary>A dash slash, then a side or up slash moments later: paid once per dash.</summary>
        private void AnimationCancel(HitEvent hit, Scoring s)
        {
            if (hit.Kind == AttackKind.NeedleDash)
            {
                // A different dash swing, or a dash more than 0.4 s after the last one, arms the
                // bonus again.
                if (hit.SwingId != lastDashSwing || Now - lastDashSlash > 0.4f) animationCancelGiven = false;
                lastDashSlash = Now;
                lastDashSwing = hit.SwingId;
            }
            else if (!animationCancelGiven && Now - lastDashSlash <= 0.4f
                   && (hit.Kind == AttackKind.NeedleSide || hit.Kind == AttackKind.NeedleUp))
            {
                animationCancelGiven = true;
                Give(Bonuses.AnimationCancel, s);
            }
        }

        private EnemyRecord RecordOf(EnemyInfo enemy)
        {
            // Creates the record on first contact; Kill and the death paths remove it.
            if (!enemies.TryGetValue(enemy.Id, out var r)) enemies[enemy.Id] = r = new EnemyRecord();
            return r;
        }

        /// <summary>
        /// Builds the thread key a hit is charged to. Side and up slashes split by whether the hero
        /// is on the ground now, and other kinds return null, so they stay unattributed.
        /// </summary>
        private string SourceOf(AttackKind kind, string tool)
        {
            switch (kind)
            {
                case AttackKind.NeedleSide:
                case AttackKind.NeedleUp:
                    return Hero.OnGround ? "needle.ground" : "needle.air";
                case AttackKind.NeedleDown: return "needle.down";
                case AttackKind.NeedleDash:
                case AttackKind.NeedleCharge:
                case AttackKind.NeedleSpecial: return "needle.special";
                case AttackKind.Clawline:
                case AttackKind.ClawlinePull: return "clawline";
                case AttackKind.Skill: return "skill:" + tool;
                case AttackKind.Tool: return "tool:" + tool;
                default: return null;
            }
        }

        /// <summary>Variety counts uses of a whole family, not the one route someone happens to swing through.</summary>
        private static string FamilyOf(string source) => source.StartsWith("needle.") ? "needle" : source;

        public void OnClash(float now, EnemyInfo enemy, bool parryCounter = false)
        {
            Now = now;
            var vsBoss = enemy != null && enemy.IsBoss;
            var s = Begin(null, vsBoss);
            Give(Bonuses.Clash, s);
            ParryThis(enemy, parryCounter, s);
            lastClash = now;
            lastClashEnemy = enemy != null ? enemy.Id : 0;
            // A clash with no enemy cannot arm Counterpoint.
            counterpointGiven = enemy == null;
            BossClash(enemy);
            Medley(vsBoss);
            // Clashes older than 3 s are dropped. The third clash in the window starts a Deflect
            // run paying points times the count, and each later clash pays single points with the
            // running count. Example: clashes at 1, 2 and 2.5 pay 3×; one at 3.2 makes the count 4
            // and pays 1×.
            clashes.RemoveAll(t => now - t > 3f);
            clashes.Add(now);
            // Fewer than three clashes in the window ends the run.
            if (clashes.Count < 3) { deflecting = false; return; }
            deflectCount = deflecting ? deflectCount + 1 : clashes.Count;
            Give(Bonuses.Deflect, s, Bonuses.Deflect.Points * (deflecting ? 1 : deflectCount), chainCount: deflectCount);
            deflecting = true;
        }

        public void OnParry(float now, EnemyInfo enemy)
        {
            Now = now;
            var vsBoss = enemy != null && enemy.IsBoss;
            // A parry counts as a clash for Riposte, Medley and Set Piece, but arms neither
            // Counterpoint nor Deflect.
            Give(vsBoss ? Bonuses.NeedleAndThread : Bonuses.Parry, Begin(null, vsBoss));
            lastClash = now;
            Medley(vsBoss);
        }

        private bool gliding;

        public void OnGlideStarted(float now) { Now = now; gliding = true; }
        /// <summary>
        /// An end without a start is ignored, so lastGlideEnd only marks real glides.
        /// </summary>
        public void OnGlideEnded(float now) { Now = now; if (!gliding) return; gliding = false; lastGlideEnd = now; }

        public void OnGraze(float now, EnemyInfo enemy)
        {
            Now = now;
            // Only one graze can be pending, grazes need a combo, and paid grazes are at least 1.5
            // s apart.
            if (!Meter.InCombo || pendingGraze != Never || now - lastGraze < 1.5f) return;
            pendingGraze = now;
            pendingGrazeBoss = enemy != null && enemy.IsBoss;
        }

        private void TickGraze()
        {
            // A graze pays 0.6 s later, unless OnHeroDamaged cleared it first or the combo has
            // ended.
            if (pendingGraze == Never || Now - pendingGraze < 0.6f) return;
            pendingGraze = Never;
            if (!Meter.InCombo) return;
            lastGraze = Now;
            Give(Bonuses.Graze, Begin(null, pendingGrazeBoss));
        }

        public void OnEvade(float now, EnemyInfo enemy)
        {
            Now = now;
            // Witch Time pays even outside a combo.
            Give(Bonuses.WitchTime, Begin(null, enemy != null && enemy.IsBoss));
        }

        public void OnTaunt(float now)
        {
            Now = now;
            // Taunts pay at most once per 5 s, and only in combo.
            if (!Meter.InCombo || now - lastTauntBonus < 5f) return;
            lastTauntBonus = now;
            Give(Bonuses.Taunt, Begin(null, false));
        }

        /// <summary>
        /// -1 means no bind is open.
        /// </summary>
        private int bindStartHealth = -1;

        private bool bindOpen;
        private float spoolDrainedAt = Never;

        /// <summary>
        /// Resets the per-bind flags for Hexed and Saved By The Bell and any pending second stage;
        /// the health at start is read for Stitch In Time.
        /// </summary>
        public void OnBindStarted(float now)
        {
            Now = now;
            bindStartHealth = Hero.Health;
            bindOpen = true;
            hexedGiven = false;
            bellPaid = false;
            firstBindDoneAt = Never;
            spoolFull = false;
        }

        public void OnBindCompleted(float now, float nearestEnemy = float.PositiveInfinity)
        {
            Now = now;
            // A completion with no open bind is taken as the second stage.
            if (!bindOpen)
            {
                SecondBindStage();
                return;
            }
            bindOpen = false;
            // The first completion arms Double Knot for 3 s, even outside a combo.
            firstBindDoneAt = now;
            var healthAtStart = bindStartHealth;
            bindStartHealth = -1;
            // Outside a combo the bind still closes, but nothing pays and it does not count
            // against No Strings Attached.
            if (!Meter.InCombo) return;
            bindsThisCombo++;
            var s = Begin(null, false);
            Give(Hero.OnGround ? Bonuses.Mended : Bonuses.MidairMend, s);
            if (healthAtStart == 1) Give(Bonuses.StitchInTime, s);
            // The default distance is infinite, so Risky Business pays only when the caller passes
            // a distance of 4 or less.
            if (nearestEnemy <= 4f) Give(Bonuses.RiskyBusiness, s);
        }

        public void OnHeroDamaged(float now, bool soft, bool explosion = false)
        {
            Now = now;
            pendingGraze = Never;
            // Any damage breaks the needle streak, the Deflect run, a pending graze and the
            // Untouchable window, and spoils a Perfect arena.
            needleStreak = 0;
            clashes.Clear();
            deflecting = false;
            untouchableSince = now;
            untouchableActions = 0;
            arenaDamaged = true;
            // Soft damage removes 50 points and skips the boss record, the rank penalty, Aw Man
            // and Git Gud.
            if (soft) Meter.Remove(50f);
            else
            {
                BossDamaged();
                // A penalty of 1 or more drops a whole rank; a smaller one removes that fraction
                // of the meter size, such as 0.25 of a size of 400, which is 100.
                if (Tuning.HitPenalty >= 1) Meter.DropRank();
                else Meter.Remove(Tuning.HitPenalty * Meter.Size);
                if (explosion) GiveFlat(Bonuses.AwMan);
                hurts.RemoveAll(t => now - t > 5f);
                hurts.Add(now);
                // Git Gud pays when exactly three hurts fall within 5 s; while the count stays
                // above three it does not pay again.
                if (hurts.Count == 3) GiveFlat(Bonuses.GitGud);
            }
        }

        public void OnHeroDied(float now)
        {
            Now = now;
            Meter.EndCombo();
            // The air series and boss fight are dropped without paying anything.
            air = null;
            boss = null;
        }

        public void OnQuitToMenu()
        {
            Meter.EndCombo();
            air = null;
        }

        private float firstBindDoneAt = Never;

        private void ObserveHealth(HeroState was)
        {
            // Only the frame the hero dies triggers OnHeroDied.
            if (Hero.Dead && !was.Dead) OnHeroDied(Now);
            if (!Meter.InCombo) return;
            // One health at any point in the combo arms Clutch.
            if (Hero.Health == 1) hadOneMask = true;

            // Wound Tight pays when silk reaches its maximum on this frame while the maximum
            // itself is unchanged.
            if (Hero.SilkMax > 0 && was.SilkMax == Hero.SilkMax && was.Silk < was.SilkMax && Hero.Silk >= Hero.SilkMax)
                GiveFlat(Bonuses.WoundTight);

            var cost = Hero.SkillCost > 0 ? Hero.SkillCost : 1;
            // While the spool is full, only the flag is set; the drain check starts after it has
            // been full.
            if (Hero.SilkMax > 0 && Hero.Silk >= Hero.SilkMax)
            {
                spoolFull = true;
                return;
            }
            // No Cost Too Great pays once per combo when silk falls from at least one skill cost
            // to below it after a full spool. A skill used up to 0.5 s before pays at once;
            // otherwise the drain time waits for SkillAfterDrain to match a skill up to 0.5 s
            // after.
            if (spoolFull && !noCostGiven && Hero.Silk < cost && was.Silk >= cost)
            {
                if (Now - LastSkillUse() <= 0.5f) SpoolSpent();
                else spoolDrainedAt = Now;
            }
        }

        private void SkillAfterDrain()
        {
            if (!noCostGiven && Meter.InCombo && Now - spoolDrainedAt <= 0.5f) SpoolSpent();
        }

        private void SpoolSpent()
        {
            noCostGiven = true;
            spoolDrainedAt = Never;
            GiveFlat(Bonuses.NoCostTooGreat);
        }

        /// <summary>
        /// The latest use of any skill, or Never when none has been recorded.
        /// </summary>
        private float LastSkillUse() => skillUses.Count == 0 ? Never : skillUses.Values.Max();

        /// <summary>
        /// Raised by TickSilkReward alongside the Silk Reward bonus.
        /// </summary>
        public event Action SilkEarned;

        private readonly List<float> killTimes = new List<float>();

        private void KillStreak()
        {
            var windows = Tuning.StreakWindows;
            killTimes.Add(Now);
            // Kills older than the widest window are dropped.
            killTimes.RemoveAll(t => Now - t > windows[windows.Length - 1]);
            var highest = 1;
            for (var i = 0; i < windows.Length; i++)
            {
                var count = 0;
                foreach (var t in killTimes) if (Now - t <= windows[i]) count++;
                // Tier i + 2 needs that many kills within windows[i]; the highest satisfied tier
                // wins. Example: three kills all within windows[1] reach tier 3.
                if (count >= i + 2) highest = i + 2;
            }
            // When no tier is reached, the paid level resets, so a later streak can pay from
            // Double Kill again.
            if (highest == 1) { streakPaid = 1; return; }
            // A tier pays only when it rises above the last one paid; tiers beyond 4 pay Rampage.
            if (highest <= streakPaid) return;
            streakPaid = highest;
            GiveFlat(highest == 2 ? Bonuses.DoubleKill : highest == 3 ? Bonuses.TripleKill
                : highest == 4 ? Bonuses.UltraKill : Bonuses.Rampage);
        }

        private float runSince = Never, runSeen = Never;
        private int runDirection, streakPaid = 1;

        private float comboStart = Never;

        private int bindsThisCombo;
        private bool zeroToHero, clutch, hadOneMask, noStrings, againstAllOdds, glassCannon, spoolFull, noCostGiven;

        private void ObserveRun()
        {
            // A run needs the hero on the ground at a horizontal speed of at least 5. Gaps of up
            // to 0.25 s keep it alive, and a change of direction restarts it.
            if (!Hero.OnGround || Math.Abs(Hero.VelocityX) < 5f)
            {
                if (runSince != Never && Now - runSeen > 0.25f) runSince = Never;
                return;
            }
            var direction = Math.Sign(Hero.VelocityX);
            if (runSince == Never || direction != runDirection) { runSince = Now; runDirection = direction; }
            runSeen = Now;
            // Every 10 s of running in combo pays, and the clock restarts.
            if (Now - runSince >= 10f && Meter.InCombo)
            {
                runSince = Now;
                GiveFlat(Bonuses.RunForrestRun);
            }
        }

        private float untouchableSince = Never;
        private int untouchableCount, untouchableActions;
        private float silksongSince = Never, silksongHeld;

        /// <summary>Thirty seconds of a combo without the hero being hurt, on its own clock.</summary>
        private void TickStreaks()
        {
            // Each 30 s window restarts the clock, but pays only if it held at least 10 actions.
            // The running count goes to the feed as the chain.
            if (Now - untouchableSince >= 30f)
            {
                untouchableSince = Now;
                if (untouchableActions >= 10)
                {
                    untouchableCount++;
                    GiveFlat(Bonuses.Untouchable, untouchableCount);
                }
                untouchableActions = 0;
            }
            // Holding The Note pays every 10 s at peak rank; OnRankChanged starts and stops this
            // clock.
            if (silksongSince != Never && Now - silksongSince >= 10f)
            {
                silksongSince = Now;
                GiveFlat(Bonuses.HoldingTheNote);
            }
            TickAir();
        }

        private void TickSilkReward(float dt)
        {
            // Time accumulates only at peak rank with positive fill and the setting on; anything
            // else resets it.
            if (!Settings.IsSilkRewardOn || Meter.Rank != StyleMeter.PeakRank || Meter.Fill <= 0)
            {
                silksongHeld = 0;
                return;
            }
            silksongHeld += dt;
            if (silksongHeld < 5f) return;
            // Subtracting keeps the leftover, so 5.02 s of held time carries 0.02 s into the next
            // reward.
            silksongHeld -= 5f;
            SilkEarned?.Invoke();
            GiveFlat(Bonuses.SilkReward);
        }

        // ——— Arena and peak runs ———

        private bool arenaActive, arenaDamaged;

        public void OnArenaStarted(float now)
        {
            Now = now;
            // arenaDamaged is set by any hero damage, soft included, and OnSceneChanged cancels
            // the arena.
            arenaActive = true;
            arenaDamaged = false;
        }

        public void OnArenaCleared(float now)
        {
            Now = now;
            // A clear without a start pays nothing; Perfect also needs no damage since the start.
            if (!arenaActive) return;
            arenaActive = false;
            GiveFlat(Bonuses.CurtainCall);
            if (!arenaDamaged) GiveFlat(Bonuses.Perfect);
        }

        private void OnRankChanged(int from, int to)
        {
            // A from value below zero marks a new combo: every per-combo flag, timer and tool
            // count starts over here.
            if (from < 0)
            {
                comboStart = Now;
                untouchableSince = Now;
                untouchableCount = 0;
                untouchableActions = 0;
                bindsThisCombo = 0;
                hadOneMask = Hero.Health == 1;
                zeroToHero = clutch = noStrings = againstAllOdds = glassCannon = false;
                spoolFull = Hero.SilkMax > 0 && Hero.Silk >= Hero.SilkMax;
                noCostGiven = false;
                spoolDrainedAt = Never;
                ResetComboTools();
            }
            // A to value below zero marks the end of the combo, which starts the Threads reset
            // timer.
            if (to < 0) { comboEndedAt = Now; silksongSince = Never; return; }
            // Holding The Note's clock runs only at peak rank and starts when peak is reached from
            // below.
            if (to < StyleMeter.PeakRank) silksongSince = Never;
            else if (from < to) silksongSince = Now;
            // Only rises go on to the rank bonuses below.
            if (to <= from) return;
            if (to == 4)
            {
                // The rank 4 bonuses are queued, not given, and each pays once per combo. Zero To
                // Hero needs rank 4 within 15 s of the combo starting.
                if (!zeroToHero && Now - comboStart <= 15f) { zeroToHero = true; Queue(Bonuses.ZeroToHero); }
                if (!clutch && hadOneMask) { clutch = true; Queue(Bonuses.Clutch); }
                if (!againstAllOdds && Hero.Crest == "Cursed") { againstAllOdds = true; Queue(Bonuses.AgainstAllOdds); }
                if (!glassCannon && Hero.BarbedBracelet) { glassCannon = true; Queue(Bonuses.GlassCannon); }
            }
            // No Strings Attached needs peak rank with no bind completed in this combo.
            if (to == StyleMeter.PeakRank && !noStrings && bindsThisCombo == 0)
            {
                noStrings = true;
                Queue(Bonuses.NoStringsAttached);
            }
        }

        private bool silkRoadGiven, toolboxGiven, bellPaid;
        private float lastReturn = Never;
        private int trapKills;

        /// <summary>
        /// uses holds the current use window per tool or skill; toolUses and skillUses hold the
        /// last use time per name, for Silk Road, Toolbox and No Cost Too Great.
        /// </summary>
        private readonly Dictionary<string, Use> uses = new Dictionary<string, Use>();
        private readonly Dictionary<string, float> toolUses = new Dictionary<string, float>();
        private readonly Dictionary<string, float> skillUses = new Dictionary<string, float>();
        private readonly List<float> cannonHits = new List<float>();

        public void OnToolUsed(float now, string tool, bool skill, bool auto = false)
        {
            Now = now;
            if (string.IsNullOrEmpty(tool)) return;
            // An automatic repeat within 0.5 s of a use marks that use Auto for Double Tap instead
            // of opening a new one.
            if (auto && uses.TryGetValue(tool, out var held) && now - held.Start <= 0.5f) { held.Auto = true; return; }
            uses[tool] = new Use { Start = now, FromAir = !Hero.OnGround };
            (skill ? skillUses : toolUses)[tool] = now;
            if (skill) SkillAfterDrain();
            if (!Meter.InCombo) return;
            if (tool == "Lifeblood Syringe") Give(Bonuses.Lifeblood, Peek(null, false));
            // Silk Road needs three distinct skills used since ComboUseStart.
            if (!silkRoadGiven && UsedThisCombo(skillUses) >= 3)
            {
                silkRoadGiven = true;
                Give(Bonuses.SilkRoad, Peek(null, false));
            }
            // Toolbox needs at least two listed attack tools, each used since ComboUseStart.
            if (!toolboxGiven && AttackTools.Length >= 2
                && AttackTools.All(t => toolUses.TryGetValue(t, out var u) && u >= ComboUseStart))
            {
                toolboxGiven = true;
                Give(Bonuses.Toolbox, Peek(null, false));
            }
        }

        public void OnFlintslateExpired(float now)
        {
            Now = now;
            // Closing the window stops further She's On Fire counting for this use.
            if (uses.TryGetValue("Flintstone", out var sparks)) sparks.Open = false;
        }

        /// <summary>
        /// Set by the caller; while empty, Toolbox never pays.
        /// </summary>
        public string[] AttackTools = Array.Empty<string>();

        /// <summary>
        /// Allows 3 s before the combo began, so a use that opened the combo still counts.
        /// </summary>
        private float ComboUseStart => comboStart - 3f;

        private int UsedThisCombo(Dictionary<string, float> used) => used.Values.Count(t => t >= ComboUseStart);

        private void UseHit(HitEvent hit, Scoring s)
        {
            if (hit.Kind != AttackKind.Tool && hit.Kind != AttackKind.Skill) return;
            // Make It Rain counts every cannon hit, before the per-use record.
            if (hit.Tool == "Rosary Cannon") MakeItRain(s);
            var use = UseOf(hit.Tool);
            use.Hits++;
            use.Enemies.Add(hit.Enemy.Id);
            if (hit.SwingId != 0) use.Objects.Add(hit.SwingId);
            use.HitsOn.TryGetValue(hit.Enemy.Id, out var onSame);
            // onSame becomes this hit's count on this enemy, which Full Spin tests.
            use.HitsOn[hit.Enemy.Id] = ++onSame;
            if (hit.Zap) use.Zapped.Add(hit.Enemy.Id);
            // Double Tap needs an Auto use of a single-shot tool hitting with two or more distinct
            // objects.
            if (use.Auto && hit.Kind == AttackKind.Tool && !Tools.IsMultiShot(hit.Tool)) Once(use, Bonuses.DoubleTap, use.Objects.Count >= 2, s);
            switch (hit.Tool)
            {
                case "Silk Spear": Once(use, Bonuses.ShishKebab, use.Enemies.Count >= 2, s); break;
                case "Thread Sphere": Once(use, Bonuses.EyeOfTheStorm, use.Enemies.Count >= 3, s); break;
                case "Silk Charge": Once(use, Bonuses.Pinball, use.Enemies.Count >= 2, s); break;
                case "Silk Boss Needle": Once(use, Bonuses.HatTrick, use.Objects.Count >= 3, s); break;
                case "Tri Pin": Once(use, Bonuses.Trifecta, use.Objects.Count >= 3, s); break;
                case "Shakra Ring": Once(use, Bonuses.Ricochet, use.Enemies.Count >= 2, s); break;
                case "WebShot Architect": Once(use, Bonuses.ThreeRoundBurst, use.Hits >= 3, s); break;
                case "WebShot Weaver": Once(use, Bonuses.Piercer, use.Enemies.Count >= 2, s); break;
                case "Conch Drill": Once(use, Bonuses.FullSpin, onSame >= 6, s); break;
            }
            // Conductor pays for any skill use that zaps at least two enemies.
            if (hit.Kind == AttackKind.Skill) Once(use, Bonuses.Conductor, use.Zapped.Count >= 2, s);
        }

        private void UseKill(HitEvent hit, Scoring s)
        {
            if (hit.Kind == AttackKind.Tool || hit.Kind == AttackKind.Skill)
            {
                var use = UseOf(hit.Tool);
                use.Kills++;
                switch (hit.Tool)
                {
                    case "Silk Bomb": Once(use, Bonuses.RageQuit, use.Kills >= 3, s); break;
                    case "Silk Boss Needle": Once(use, Bonuses.NailedIt, use.Kills >= 2, s); break;
                    case "Pimpilo": Once(use, Bonuses.BombsAway, use.FromAir, s); break;
                }
                // Trap Card pays at exactly the second trap kill of the combo; ResetComboTools
                // clears the count.
                if (Tools.IsTrap(hit.Tool) && ++trapKills == 2) Give(Bonuses.TrapCard, s);
                if (Tools.IsCurveclaw(hit.Tool) && hit.ReturnLeg) Give(Bonuses.Boomerang, s);
                if (hit.Tool == "Shakra Ring" && hit.AfterWallBounce) Give(Bonuses.TrickShot, s);
                if (hit.Tool == "Cogwork Saw" && hit.WheelClimbed) Give(Bonuses.WallRide, s);
                if (hit.Tool == "Sting Shard" && hit.Shrapnel) Give(Bonuses.Shrapnel, s);
            }
            // Fire kills count toward She's On Fire while the Flintstone window is open and at
            // most 60 s old; three pay once.
            if (hit.Element == Element.Fire && uses.TryGetValue("Flintstone", out var sparks)
                && sparks.Open && Now - sparks.Start <= 60f)
            {
                sparks.Kills++;
                Once(sparks, Bonuses.ShesOnFire, sparks.Kills >= 3, s);
            }
            // Three kills of any kind within 10 s of the brew pay Gotta Go Fast once.
            if (uses.TryGetValue("Flea Brew", out var brew) && Now - brew.Start <= 10f)
            {
                brew.Kills++;
                Once(brew, Bonuses.GottaGoFast, brew.Kills >= 3, s);
            }
        }

        private Use UseOf(string tool)
        {
            // A window older than 3 s, or none at all, is replaced. This way a hit without a
            // recent OnToolUsed opens its own use.
            if (!uses.TryGetValue(tool, out var use) || Now - use.Start > 3f)
                uses[tool] = use = new Use { Start = Now, FromAir = !Hero.OnGround };
            return use;
        }

        private void Once(Use use, BonusDef bonus, bool condition, Scoring s)
        {
            // Given keeps each bonus to one payout per use.
            if (condition && use.Given.Add(bonus)) Give(bonus, s);
        }

        private void MakeItRain(Scoring s)
        {
            // Ten cannon hits within 2 s pay; clearing the list means the next payout needs ten
            // more.
            cannonHits.RemoveAll(t => Now - t > 2f);
            cannonHits.Add(Now);
            if (cannonHits.Count < 10) return;
            cannonHits.Clear();
            Give(Bonuses.MakeItRain, s);
        }

        private void ResetComboTools()
        {
            trapKills = 0;
            toolboxGiven = silkRoadGiven = false;
        }

        public void OnReturnToSender(float now, EnemyInfo enemy)
        {
            Now = now;
            // Return To Sender has a 0.5 s cooldown and needs a combo; Bell Ringer is added for
            // the boss key "SPINNER".
            if (enemy == null || !Meter.InCombo || now - lastReturn < 0.5f) return;
            lastReturn = now;
            var s = Begin(null, enemy.IsBoss);
            Give(Bonuses.ReturnToSender, s);
            if (enemy.BossKey == "SPINNER") Give(Bonuses.BellRinger, s);
        }

        private void TrickHit(HitEvent hit, Scoring s, EnemyRecord record)
        {
            if (hit.PiercedGuard)
            {
                if (hit.RageHit) Give(Bonuses.Unstoppable, s);
                if (hit.Kind == AttackKind.Tool && hit.Tool == "Harpoon") Give(Bonuses.ArmorPiercer, s);
            }
            // Flanked pays once per enemy record.
            if (hit.Flanked && !record.Flanked)
            {
                record.Flanked = true;
                Give(Bonuses.Flanked, s);
            }
            // Wanderlust and Thread The Needle each have a 0.4 s cooldown.
            if (hit.DashFinisher && Hero.Crest == "Wanderer" && Now - lastWanderlust > 0.4f)
            {
                lastWanderlust = Now;
                Give(Bonuses.Wanderlust, s);
            }
            if (hit.DodgedThrough && hit.Kind == AttackKind.Skill && hit.Tool == "Silk Charge"
                && Now - lastThreadTheNeedle > 0.4f)
            {
                lastThreadTheNeedle = Now;
                Give(Bonuses.ThreadTheNeedle, s);
            }
        }

        private void TrickKill(HitEvent hit, Scoring s)
        {
            // These checks run only for live kills, because they read the hit's trick flags and
            // the current crest.
            if (hit.WallSlash && Hero.Crest == "Toolmaster") Give(Bonuses.Blueprint, s);
            if (hit.Kind == AttackKind.NeedleCharge && hit.ChargeHeld >= 10f) Give(Bonuses.Patience, s);
            if (hit.Backstab) Give(Bonuses.Backstitch, s);
            if (hit.Stunned && hit.Kind == AttackKind.NeedleDown) Give(Bonuses.GloryKill, s);
        }

        private float lastWanderlust = Never, lastThreadTheNeedle = Never;

        // ——— The Witch's Cat's Cradle: three spaced down hits in one air series ———

        private void WitchDownHit()
        {
            // Counts Witch down hits at least 0.3 s apart within one air series.
            if (Hero.Crest != "Witch" || air == null || air.CatsCradle || Now - air.LastWitchDown < 0.3f) return;
            air.LastWitchDown = Now;
            // The count keeps growing outside a combo, so a later down hit in combo can still pay
            // once the count is 3 or more.
            if (++air.WitchDownHits < 3 || !Meter.InCombo) return;
            air.CatsCradle = true;
            Give(Bonuses.CatsCradle, Peek(null, lastDownHitEnemy != null && lastDownHitEnemy.IsBoss));
        }

        public void OnDiceSaved(float now)
        {
            Now = now;
            if (Meter.InCombo) Give(Bonuses.LoadedDice, Begin(null, false));
        }

        public void OnMaskSaved(float now)
        {
            Now = now;
            // Death Defiance pays even outside a combo.
            Give(Bonuses.DeathDefiance, Begin(null, false));
        }

        public void OnBellBlocked(float now, EnemyInfo enemy)
        {
            Now = now;
            // Saved By The Bell pays once per bind, in combo.
            if (bellPaid || !Meter.InCombo) return;
            bellPaid = true;
            Give(Bonuses.SavedByTheBell, Begin(null, enemy != null && enemy.IsBoss));
        }

        public void OnReserveBind(float now)
        {
            Now = now;
            if (Meter.InCombo) Give(Bonuses.ReserveTank, Begin(null, false));
        }

        public void OnRestock(float now)
        {
            Now = now;
            if (Meter.InCombo) Give(Bonuses.Restock, Begin(null, false));
        }

        public void OnPickpocket(float now, EnemyInfo enemy)
        {
            Now = now;
            if (Meter.InCombo) Give(Bonuses.Pickpocket, Begin(null, enemy != null && enemy.IsBoss));
        }

        /// <summary>The first spike pogo in an air series, once per landing.</summary>
        public void OnSpikePogo(float now)
        {
            Now = now;
            // Only the first spike pogo of each air series, and only in combo, pays Bed Of Nails.
            if (!Meter.InCombo || air == null || air.SpikePogo) return;
            air.SpikePogo = true;
            Give(Bonuses.BedOfNails, Begin(null, false));
        }

        public void OnDesolateDive(float now)
        {
            Now = now;
            if (Meter.InCombo) Give(Bonuses.DesolateDive, Begin(null, false));
        }

        /// <summary>A second bind completing soon after the first.</summary>
        private void SecondBindStage()
        {
            // A completion more than 3 s after the first pays nothing; clearing the time keeps
            // Double Knot to one payout per bind.
            if (Now - firstBindDoneAt > 3f) return;
            firstBindDoneAt = Never;
            if (Meter.InCombo) Give(Bonuses.DoubleKnot, Begin(null, false));
        }

        public void OnEnemyDied(float now, EnemyInfo enemy, DeathCause cause)
        {
            Now = now;
            // Domino links from explosions are checked before any attribution.
            WorldDeath(enemy, cause);

            enemies.TryGetValue(enemy.Id, out var record);
            // A death credited to the hero replays the last recorded hit as a late kill. The hit
            // is marked killed and takes the death's element, Peek is used so no action is
            // counted, and the wear is a fixed 0.5.
            if (cause.ByHornet && record != null)
            {
                var hit = record.LastHit;
                hit.Killed = true;
                if (cause.Element != Element.None) hit.Element = cause.Element;
                var s = Peek(SourceOf(hit.Kind, hit.Tool), enemy.IsBoss);
                Kill(hit, s, record, late: true);
                Wear(s, .5f);
                return;
            }
            var environment = HazardKill(cause.Hazard);
            // A hazard death within 3 s of the hero's last hit pays the hazard's kill bonus.
            if (environment != null && record != null && now - record.LastHitAt <= 3f)
            {
                EnvironmentKill(enemy, environment);
                return;
            }
            // A death caused by another enemy counts as Crossfire, and the record is dropped.
            if (cause.Hazard == Hazard.Enemy)
            {
                Crossfire(enemy);
                enemies.Remove(enemy.Id);
                return;
            }
            // Any other death within 0.5 s of our hit is treated as our own live kill. A later one
            // drops the record so a reused id starts clean.
            if (record == null || now - record.LastHitAt > 0.5f)
            {
                enemies.Remove(enemy.Id);
                return;
            }
            var lastHit = record.LastHit;
            lastHit.Killed = true;
            var borrowed = Peek(SourceOf(lastHit.Kind, lastHit.Tool), enemy.IsBoss);
            Kill(lastHit, borrowed, record, late: false);
            Wear(borrowed, .5f);
        }

        public void OnWorldHit(float now, EnemyInfo enemy, Hazard hazard)
        {
            Now = now;
            if (hazard == Hazard.Enemy) Crossfire(enemy);
        }

        public void OnTickDamage(float now, EnemyInfo enemy, Element element)
        {
            Now = now;
            // Only enemies that already have a record get BurningAt, which Flambé reads.
            if (element == Element.Fire && enemies.TryGetValue(enemy.Id, out var record)) record.BurningAt = now;
        }

        private float lastCrossfire = Never;

        private void Crossfire(EnemyInfo enemy)
        {
            // Crossfire has a global 1 s cooldown, needs a combo, and pays once per enemy record.
            if (!Meter.InCombo || Now - lastCrossfire < 1f) return;
            var record = RecordOf(enemy);
            if (record.Crossfired) return;
            record.Crossfired = true;
            lastCrossfire = Now;
            Give(Bonuses.Crossfire, Peek(null, enemy.IsBoss));
        }

        private void EnvironmentKill(EnemyInfo enemy, BonusDef type)
        {
            // A reduced kill path: the hazard bonus, Big Kill, the kill run and the streak, with
            // none of the attack-based checks.
            var s = Peek(null, enemy.IsBoss);
            Give(type, s);
            if (enemy.Large && !enemy.IsBoss) Give(Bonuses.BigKill, s);
            MultiKill(s);
            KillStreak();
            enemies.Remove(enemy.Id);
        }

        private static BonusDef HazardKill(Hazard hazard)
        {
            switch (hazard)
            {
                // Hazards not listed return null, so OnEnemyDied skips the environment kill.
                case Hazard.Spikes: return Bonuses.Spiked;
                case Hazard.Lava: return Bonuses.Melted;
                case Hazard.Acid: return Bonuses.Dissolved;
                case Hazard.Trap: return Bonuses.Trapped;
                case Hazard.Explosion: return Bonuses.Blasted;
                default: return null;
            }
        }

        // ——— One action doing more than it was asked ———

        private int lastExplosionId;
        private int explosionKills;
        private float lastExplosionKill = Never;
        private int lightningKills;
        private float lastLightningKill = Never;

        private void ExplosionKill(HitEvent hit)
        {
            if (!hit.Explosion) return;
            // Explosion kills group by SwingId within 0.2 s of each other; the second kill in a
            // group pays Chain Reaction once.
            if (hit.SwingId != lastExplosionId || Now - lastExplosionKill > 0.2f)
            {
                explosionKills = 0;
                lastExplosionId = hit.SwingId;
            }
            lastExplosionKill = Now;
            if (++explosionKills == 2) Give(Bonuses.ChainReaction, Peek(null, hit.Enemy.IsBoss));
        }

        private void LightningKill(HitEvent hit)
        {
            if (hit.Element != Element.Lightning) return;
            // Two lightning kills within 0.5 s pay Thunderstruck; a third in the run does not pay
            // again.
            lightningKills = Now - lastLightningKill <= 0.5f ? lightningKills + 1 : 1;
            lastLightningKill = Now;
            if (lightningKills == 2) Give(Bonuses.Thunderstruck, Peek(null, hit.Enemy.IsBoss));
        }

        /// <summary>
        /// One stretch off the ground, from ObserveAir opening it until Land, death or quitting
        /// drops it.
        /// </summary>
        private sealed class AirSeries
        {
            public float Start;
            public int Actions;
            public int Kills;
            public int Pogos;
            public bool DoubleJumped;
            public bool HangTime;
            public bool SkyHigh;
            public bool Stairway;
            public bool SpikePogo;
            public int WitchDownHits;
            public bool CatsCradle;
            public readonly HashSet<int> PogoEnemies = new HashSet<int>();
            public float GlideAttack = Never;
            public float DrifterPaid = Never;
            public float LastWitchDown = Never;
        }

        /// <summary>
        /// What one enemy has taken: the last hit for replayed kills, the attack families for
        /// Arsenal, and the pull and burn times for kill bonuses.
        /// </summary>
        private sealed class EnemyRecord
        {
            public HitEvent LastHit;
            public int PinHits;
            public bool Crossfired;
            public bool Flanked;
            public readonly HashSet<string> Families = new HashSet<string>();
            public float LastHitAt = Never;
            public float LastPullAt = Never;
            public float BurningAt = Never;
        }

        /// <summary>
        /// One tracked swing: the enemies it hit and its kills, replaced when 0.15 s old.
        /// </summary>
        private sealed class Swing
        {
            public float Time;
            public int Kills;
            public readonly HashSet<int> Enemies = new HashSet<int>();
        }

        /// <summary>
        /// One use of a tool or skill, opened by OnToolUsed or lazily by UseOf, holding the
        /// counters its bonuses test. Open starts true, and only OnFlintslateExpired closes it.
        /// </summary>
        private sealed class Use
        {
            public float Start;
            public bool FromAir;
            public int Hits;
            public int Kills;
            public bool Auto;
            public bool Open = true;
            public readonly HashSet<int> Enemies = new HashSet<int>();
            public readonly HashSet<int> Objects = new HashSet<int>();
            public readonly HashSet<int> Zapped = new HashSet<int>();
            public readonly Dictionary<int, int> HitsOn = new Dictionary<int, int>();
            public readonly HashSet<BonusDef> Given = new HashSet<BonusDef>();
        }

        /// <summary>
        /// Multipliers captured when an action is scored. Being a struct, each copy passed to Give
        /// and Wear stands on its own.
        /// </summary>
        private struct Scoring
        {
            public string Source;
            public float Thread;
            public float Height;
            public float Boss;
        }
    }
}

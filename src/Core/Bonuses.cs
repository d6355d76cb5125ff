/*
 * Defines every style bonus once, as a static read-only BonusDef holding a display name, a point
 * value, a Scaling mode, a BonusGroup and, for some entries, extra trailing arguments. Catalog
 * collects these fields by reflection and appends BossBonuses.All. It then drops silent and
 * ungrouped entries, keeps one entry per name, sorts by group and caches the list on first read.
 * SkillKill and ToolKill map an equipped skill or tool name to the BonusDef a kill with it earns.
 * Both match names exactly. All entries are created by field initializers when the type is first
 * touched, so Catalog always sees them filled in.
 */
using System.Linq;

namespace Stylemeter.Core;

// The full bonus catalog. Scaling sets how a bonus is priced:
// Flat (fixed), Action (per qualifying hit) or Move (once per move).
internal static class Bonuses
{
    /// <summary>
    /// Needle group. This entry and NeedleAir below are two of the six lowercase-named entries in
    /// the class, and those six are the only ones passing a trailing true. Every other entry either
    /// omits that argument or passes false. In the air the base value rises from 10 to 16, and both
    /// are priced per Action.
    /// </summary>
    public static readonly BonusDef NeedleGround = new BonusDef("needle", 10f, Scaling.Action, BonusGroup.Needle, true);
    public static readonly BonusDef NeedleAir = new BonusDef("needle in air", 16f, Scaling.Action, BonusGroup.Needle, true);
    /// <summary>
    /// The uppercase entries from here down are named Needle bonuses. Only Needlework and Taunt in
    /// this block use Move scaling; all the others price per Action.
    /// </summary>
    public static readonly BonusDef Kill = new BonusDef("KILL", 30f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef Uppercut = new BonusDef("UPPERCUT", 50f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef Shoryuken = new BonusDef("SHORYUKEN", 80f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef Toasty = new BonusDef("TOASTY!", 50f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef PinDrop = new BonusDef("PIN DROP", 60f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef CleanCut = new BonusDef("CLEAN CUT", 40f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef Overstitched = new BonusDef("OVERSTITCHED", 40f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef TwoBirds = new BonusDef("TWO BIRDS", 30f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef CrowdControl = new BonusDef("CROWD CONTROL", 60f, Scaling.Action, BonusGroup.Needle);
    /// <summary>
    /// One of the two Move-scaled Needle entries; at 40 it matches several Action entries in the
    /// block that are paid per qualifying hit instead.
    /// </summary>
    public static readonly BonusDef Needlework = new BonusDef("NEEDLEWORK", 40f, Scaling.Move, BonusGroup.Needle);
    public static readonly BonusDef CriticalHit = new BonusDef("CRITICAL HIT", 40f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef DashSlash = new BonusDef("DASH SLASH", 60f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef AnimationCancel = new BonusDef("ANIMATION CANCEL", 40f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef GreatSlash = new BonusDef("GREAT SLASH", 80f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef Suspended = new BonusDef("SUSPENDED", 80f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef Taunt = new BonusDef("TAUNT", 20f, Scaling.Move, BonusGroup.Needle);
    public static readonly BonusDef InsultToInjury = new BonusDef("INSULT TO INJURY", 80f, Scaling.Action, BonusGroup.Needle);
    /// <summary>
    /// BigKill and Patience both sit at 100. Only GloryKill, at 120, is worth more within the
    /// Needle group.
    /// </summary>
    public static readonly BonusDef BigKill = new BonusDef("BIG KILL", 100f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef Backstitch = new BonusDef("BACKSTITCH", 60f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef Patience = new BonusDef("PATIENCE", 100f, Scaling.Action, BonusGroup.Needle);
    public static readonly BonusDef GloryKill = new BonusDef("GLORY KILL", 120f, Scaling.Action, BonusGroup.Needle);

    /// <summary>
    /// Air group. Pogo ("pogo", lowercase, trailing true) and PogoChain ("POGO") differ only in
    /// letter case. Catalog's GroupBy compares names with default string equality, which is
    /// case-sensitive, so the two never collapse into one entry by name.
    /// </summary>
    public static readonly BonusDef Pogo = new BonusDef("pogo", 20f, Scaling.Action, BonusGroup.Air, true);
    public static readonly BonusDef PogoChain = new BonusDef("POGO", 15f, Scaling.Move, BonusGroup.Air);
    /// <summary>
    /// OneUp, at 200, is the highest value declared in this Air block; SkyHigh follows at 150.
    /// </summary>
    public static readonly BonusDef OneUp = new BonusDef("1-UP", 200f, Scaling.Move, BonusGroup.Air);
    public static readonly BonusDef Stairway = new BonusDef("STAIRWAY", 100f, Scaling.Move, BonusGroup.Air);
    public static readonly BonusDef Airshot = new BonusDef("AIRSHOT", 30f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef Wingclipped = new BonusDef("WINGCLIPPED", 40f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef BedOfNails = new BonusDef("BED OF NAILS", 40f, Scaling.Move, BonusGroup.Air);
    public static readonly BonusDef SkyHigh = new BonusDef("SKY HIGH", 150f, Scaling.Move, BonusGroup.Air);
    /// <summary>
    /// HangTime and TouchGrass are the only Flat entries in this block. RunForrestRun, declared far
    /// below, is also Air and Flat and joins them in Catalog's Air section.
    /// </summary>
    public static readonly BonusDef HangTime = new BonusDef("HANG TIME", 100f, Scaling.Flat, BonusGroup.Air);
    public static readonly BonusDef TouchGrass = new BonusDef("TOUCH GRASS", 25f, Scaling.Flat, BonusGroup.Air);
    public static readonly BonusDef OffTheWall = new BonusDef("OFF THE WALL", 50f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef SecondWind = new BonusDef("SECOND WIND", 40f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef Drifter = new BonusDef("DRIFTER", 60f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef DiveBomb = new BonusDef("DIVE BOMB", 60f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef Springboard = new BonusDef("SPRINGBOARD", 50f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef DeathFromAbove = new BonusDef("DEATH FROM ABOVE", 120f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef Liftoff = new BonusDef("LIFTOFF", 80f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef Hooked = new BonusDef("HOOKED", 20f, Scaling.Action, BonusGroup.Air);
    /// <summary>
    /// ClawlinePull is the one lowercase, trailing-true entry that sits mid-block rather than
    /// opening its group. Liftoff above is the Air entry that SkillKill returns, even though the
    /// skill that earns it maps from a Silk-style name.
    /// </summary>
    public static readonly BonusDef ClawlinePull = new BonusDef("clawline pull", 20f, Scaling.Action, BonusGroup.Air, true);
    public static readonly BonusDef ReeledIn = new BonusDef("REELED IN", 60f, Scaling.Action, BonusGroup.Air);
    public static readonly BonusDef GetOverHere = new BonusDef("GET OVER HERE!", 100f, Scaling.Action, BonusGroup.Air);
    /// <summary>
    /// Graze closes the Air block; Air entries are priced by Action, Move and Flat alike, so
    /// scaling does not follow group.
    /// </summary>
    public static readonly BonusDef Graze = new BonusDef("GRAZE", 25f, Scaling.Move, BonusGroup.Air);

    /// <summary>
    /// Clashes group. Every entry here uses Move scaling except Riposte, which is priced per
    /// Action. NeedleAndThread at 250 is the highest value in the group.
    /// </summary>
    public static readonly BonusDef Clash = new BonusDef("CLASH", 50f, Scaling.Move, BonusGroup.Clashes);
    public static readonly BonusDef Deflect = new BonusDef("DEFLECT", 50f, Scaling.Move, BonusGroup.Clashes);
    public static readonly BonusDef Counterpoint = new BonusDef("COUNTERPOINT", 80f, Scaling.Move, BonusGroup.Clashes);
    /// <summary>
    /// The only Action-scaled Clashes entry, so it is the one clash bonus that repeats per
    /// qualifying hit rather than once per move.
    /// </summary>
    public static readonly BonusDef Riposte = new BonusDef("RIPOSTE", 150f, Scaling.Action, BonusGroup.Clashes);
    public static readonly BonusDef Parry = new BonusDef("PARRY", 100f, Scaling.Move, BonusGroup.Clashes);
    public static readonly BonusDef NeedleAndThread = new BonusDef("NEEDLE AND THREAD", 250f, Scaling.Move, BonusGroup.Clashes);
    public static readonly BonusDef WitchTime = new BonusDef("WITCH TIME", 80f, Scaling.Move, BonusGroup.Clashes);

    /// <summary>
    /// Silk group, opened by the lowercase "skill" entry with the trailing true. SkillKill returns
    /// six bonuses from this block: Skewered, CycloneSlash, CrossCounter, Darted, Runic and
    /// PaleNailed. Its seventh result, Liftoff, lives in the Air group.
    /// </summary>
    public static readonly BonusDef SkillHit = new BonusDef("skill", 30f, Scaling.Action, BonusGroup.Silk, true);
    public static readonly BonusDef Skewered = new BonusDef("SKEWERED", 60f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef ShishKebab = new BonusDef("SHISH KEBAB", 120f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef CycloneSlash = new BonusDef("CYCLONE SLASH", 60f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef EyeOfTheStorm = new BonusDef("EYE OF THE STORM", 120f, Scaling.Action, BonusGroup.Silk);
    /// <summary>
    /// CrossCounter is what SkillKill returns for "Parry"; at 200 it is the largest Silk value.
    /// </summary>
    public static readonly BonusDef CrossCounter = new BonusDef("CROSS COUNTER", 200f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef Darted = new BonusDef("DARTED", 60f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef Pinball = new BonusDef("PINBALL", 120f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef Runic = new BonusDef("RUNIC", 60f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef RageQuit = new BonusDef("RAGE QUIT", 150f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef PaleNailed = new BonusDef("PALE NAILED", 60f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef HatTrick = new BonusDef("HAT TRICK", 80f, Scaling.Action, BonusGroup.Silk);
    public static readonly BonusDef NailedIt = new BonusDef("NAILED IT", 150f, Scaling.Action, BonusGroup.Silk);
    /// <summary>
    /// SilkRoad is the only Move-scaled entry in the Silk group.
    /// </summary>
    public static readonly BonusDef SilkRoad = new BonusDef("SILK ROAD", 100f, Scaling.Move, BonusGroup.Silk);

    /// <summary>
    /// Crest group. It mixes Move entries (TheHuntIsOn, ApexPredator, OldHabits, BeastMode,
    /// CatsCradle, Restock, DesolateDive) with Action entries and a single Flat entry,
    /// AgainstAllOdds.
    /// </summary>
    public static readonly BonusDef TheHuntIsOn = new BonusDef("THE HUNT IS ON", 40f, Scaling.Move, BonusGroup.Crest);
    public static readonly BonusDef ApexPredator = new BonusDef("APEX PREDATOR", 80f, Scaling.Move, BonusGroup.Crest);
    public static readonly BonusDef Trophy = new BonusDef("TROPHY", 80f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef Harvest = new BonusDef("HARVEST", 100f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef DontFearTheReaper = new BonusDef("DON'T FEAR THE REAPER", 120f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef WanderersLuck = new BonusDef("WANDERER'S LUCK", 50f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef LuckyStrike = new BonusDef("LUCKY STRIKE", 120f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef OldHabits = new BonusDef("OLD HABITS", 80f, Scaling.Move, BonusGroup.Crest);
    public static readonly BonusDef BeastMode = new BonusDef("BEAST MODE", 30f, Scaling.Move, BonusGroup.Crest);
    public static readonly BonusDef Bloodlust = new BonusDef("BLOODLUST", 60f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef RipAndTear = new BonusDef("RIP AND TEAR", 150f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef Whiplash = new BonusDef("WHIPLASH", 50f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef Hexed = new BonusDef("HEXED", 100f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef Rooted = new BonusDef("ROOTED", 150f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef DrillBit = new BonusDef("DRILL BIT", 60f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef PierceTheHeavens = new BonusDef("PIERCE THE HEAVENS", 150f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef VengefulSpirit = new BonusDef("VENGEFUL SPIRIT", 50f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef Spellbound = new BonusDef("SPELLBOUND", 60f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef CursedBlade = new BonusDef("CURSED BLADE", 50f, Scaling.Action, BonusGroup.Crest);
    /// <summary>
    /// The one Flat entry in the Crest group and, at 200, its highest value.
    /// </summary>
    public static readonly BonusDef AgainstAllOdds = new BonusDef("AGAINST ALL ODDS", 200f, Scaling.Flat, BonusGroup.Crest);
    public static readonly BonusDef NoCloakNoProblem = new BonusDef("NO CLOAK, NO PROBLEM", 50f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef Wanderlust = new BonusDef("WANDERLUST", 60f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef Unstoppable = new BonusDef("UNSTOPPABLE", 80f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef CatsCradle = new BonusDef("CAT'S CRADLE", 100f, Scaling.Move, BonusGroup.Crest);
    public static readonly BonusDef Blueprint = new BonusDef("BLUEPRINT", 80f, Scaling.Action, BonusGroup.Crest);
    public static readonly BonusDef Restock = new BonusDef("RESTOCK", 50f, Scaling.Move, BonusGroup.Crest);
    public static readonly BonusDef DesolateDive = new BonusDef("DESOLATE DIVE", 80f, Scaling.Move, BonusGroup.Crest);

    /// <summary>
    /// Tool group, opened by the lowercase "tool" entry with the trailing true. ToolKill returns
    /// most of its results from this block. Lifeblood is the only Move-scaled entry here; all other
    /// Tool entries are priced per Action.
    /// </summary>
    public static readonly BonusDef ToolHit = new BonusDef("tool", 20f, Scaling.Action, BonusGroup.Tool, true);
    public static readonly BonusDef Pinned = new BonusDef("PINNED", 50f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef PinPoint = new BonusDef("PIN-POINT", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Forked = new BonusDef("FORKED", 50f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Trifecta = new BonusDef("TRIFECTA", 100f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Stung = new BonusDef("STUNG", 60f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Caltropped = new BonusDef("CALTROPPED", 50f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef WatchYourStep = new BonusDef("WATCH YOUR STEP", 100f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Longshot = new BonusDef("LONGSHOT", 60f, Scaling.Action, BonusGroup.Tool);
    /// <summary>
    /// Entries that ToolKill never returns, such as this one, are still public fields, so Catalog
    /// lists them like the rest.
    /// </summary>
    public static readonly BonusDef ClayPigeon = new BonusDef("CLAY PIGEON", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Ringer = new BonusDef("RINGER", 50f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Ricochet = new BonusDef("RICOCHET", 100f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef BombsAway = new BonusDef("BOMBS AWAY", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef ShellShocked = new BonusDef("SHELL SHOCKED", 60f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef FullSpin = new BonusDef("FULL SPIN", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Slugger = new BonusDef("SLUGGER", 60f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef ThreeRoundBurst = new BonusDef("THREE-ROUND BURST", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Piercer = new BonusDef("PIERCER", 120f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Screwed = new BonusDef("SCREWED", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Roadkill = new BonusDef("ROADKILL", 60f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Wingman = new BonusDef("WINGMAN", 50f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef FistfulOfRosaries = new BonusDef("FISTFUL OF ROSARIES", 60f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef MakeItRain = new BonusDef("MAKE IT RAIN", 100f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef LightningRod = new BonusDef("LIGHTNING ROD", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef ShesOnFire = new BonusDef("SHE'S ON FIRE!", 120f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef GottaGoFast = new BonusDef("GOTTA GO FAST", 100f, Scaling.Action, BonusGroup.Tool);
    /// <summary>
    /// The single Move-scaled Tool entry, priced once per move at 40.
    /// </summary>
    public static readonly BonusDef Lifeblood = new BonusDef("LIFEBLOOD", 40f, Scaling.Move, BonusGroup.Tool);
    public static readonly BonusDef Snared = new BonusDef("SNARED", 60f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef TrapCard = new BonusDef("TRAP CARD", 150f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Shrapnel = new BonusDef("SHRAPNEL", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef ArmorPiercer = new BonusDef("ARMOR PIERCER", 80f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef Boomerang = new BonusDef("BOOMERANG", 60f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef TrickShot = new BonusDef("TRICK SHOT", 120f, Scaling.Action, BonusGroup.Tool);
    public static readonly BonusDef WallRide = new BonusDef("WALL RIDE", 100f, Scaling.Action, BonusGroup.Tool);
    /// <summary>
    /// Support group starts here with no separating blank line. BuzzCut, MirrorMatch,
    /// SubstitutionJutsu and WillOWisp are ToolKill results, so a tool kill can yield a bonus whose
    /// Group is Support rather than Tool. Code that groups by BonusGroup must not assume otherwise.
    /// </summary>
    public static readonly BonusDef BuzzCut = new BonusDef("BUZZ CUT", 60f, Scaling.Action, BonusGroup.Support);
    public static readonly BonusDef MirrorMatch = new BonusDef("MIRROR MATCH", 80f, Scaling.Action, BonusGroup.Support);
    public static readonly BonusDef SubstitutionJutsu = new BonusDef("SUBSTITUTION JUTSU", 100f, Scaling.Action, BonusGroup.Support);
    public static readonly BonusDef WillOWisp = new BonusDef("WILL-O'-WISP", 50f, Scaling.Action, BonusGroup.Support);
    public static readonly BonusDef Conductor = new BonusDef("CONDUCTOR", 100f, Scaling.Action, BonusGroup.Support);
    public static readonly BonusDef LiveWire = new BonusDef("LIVE WIRE", 60f, Scaling.Move, BonusGroup.Support);
    /// <summary>
    /// GlassCannon is the only Flat entry in Support; DeathDefiance at 200 is the group's highest
    /// value.
    /// </summary>
    public static readonly BonusDef GlassCannon = new BonusDef("GLASS CANNON", 150f, Scaling.Flat, BonusGroup.Support);
    public static readonly BonusDef Pickpocket = new BonusDef("PICKPOCKET", 30f, Scaling.Action, BonusGroup.Support);
    public static readonly BonusDef DoubleTap = new BonusDef("DOUBLE TAP", 60f, Scaling.Action, BonusGroup.Support);
    public static readonly BonusDef SavedByTheBell = new BonusDef("SAVED BY THE BELL", 100f, Scaling.Move, BonusGroup.Support);
    public static readonly BonusDef DoubleKnot = new BonusDef("DOUBLE KNOT", 80f, Scaling.Move, BonusGroup.Support);
    public static readonly BonusDef ReserveTank = new BonusDef("RESERVE TANK", 80f, Scaling.Move, BonusGroup.Support);
    public static readonly BonusDef DeathDefiance = new BonusDef("DEATH DEFIANCE", 200f, Scaling.Move, BonusGroup.Support);
    public static readonly BonusDef LoadedDice = new BonusDef("LOADED DICE", 150f, Scaling.Move, BonusGroup.Support);

    /// <summary>
    /// Needolin group, three entries: two per Action at 100 and 50, and one per move at 200.
    /// </summary>
    public static readonly BonusDef SwanSong = new BonusDef("SWAN SONG", 100f, Scaling.Action, BonusGroup.Needolin);
    public static readonly BonusDef StandingOvation = new BonusDef("STANDING OVATION", 200f, Scaling.Move, BonusGroup.Needolin);
    public static readonly BonusDef Peekaboo = new BonusDef("PEEKABOO", 50f, Scaling.Action, BonusGroup.Needolin);

    /// <summary>
    /// Health group. MidairMend at 80 is worth more than Mended at 50, and StitchInTime reaches
    /// 150. WoundTight, NoCostTooGreat and Clutch are Flat, and LastStand is the group's only
    /// Action-scaled entry.
    /// </summary>
    public static readonly BonusDef Mended = new BonusDef("MENDED", 50f, Scaling.Move, BonusGroup.Health);
    public static readonly BonusDef MidairMend = new BonusDef("MIDAIR MEND", 80f, Scaling.Move, BonusGroup.Health);
    public static readonly BonusDef StitchInTime = new BonusDef("STITCH IN TIME", 150f, Scaling.Move, BonusGroup.Health);
    public static readonly BonusDef RiskyBusiness = new BonusDef("RISKY BUSINESS", 100f, Scaling.Move, BonusGroup.Health);
    public static readonly BonusDef WoundTight = new BonusDef("WOUND TIGHT", 30f, Scaling.Flat, BonusGroup.Health);
    public static readonly BonusDef NoCostTooGreat = new BonusDef("NO COST TOO GREAT", 150f, Scaling.Flat, BonusGroup.Health);
    public static readonly BonusDef LastStand = new BonusDef("LAST STAND", 50f, Scaling.Action, BonusGroup.Health);
    public static readonly BonusDef Clutch = new BonusDef("CLUTCH", 150f, Scaling.Flat, BonusGroup.Health);

    /// <summary>
    /// World group. The early entries are Action-scaled at 40 to 60, apart from Kaboom at 45. The
    /// later ones, from Thunderstruck on, are mostly Move-scaled at 80 to 200.
    /// </summary>
    public static readonly BonusDef Seared = new BonusDef("SEARED", 40f, Scaling.Action, BonusGroup.World);
    public static readonly BonusDef Flambe = new BonusDef("FLAMBÉ", 60f, Scaling.Action, BonusGroup.World);
    public static readonly BonusDef Toxic = new BonusDef("TOXIC", 40f, Scaling.Action, BonusGroup.World);
    public static readonly BonusDef Shocking = new BonusDef("SHOCKING", 40f, Scaling.Action, BonusGroup.World);
    public static readonly BonusDef Thunderstruck = new BonusDef("THUNDERSTRUCK", 100f, Scaling.Move, BonusGroup.World);
    public static readonly BonusDef Shredded = new BonusDef("SHREDDED", 40f, Scaling.Action, BonusGroup.World);
    public static readonly BonusDef Impaled = new BonusDef("IMPALED", 40f, Scaling.Action, BonusGroup.World);
    /// <summary>
    /// Kaboom's name string is also used by Blasted below, which matters for Catalog's
    /// deduplication.
    /// </summary>
    public static readonly BonusDef Kaboom = new BonusDef("KABOOM", 45f, Scaling.Action, BonusGroup.World);
    public static readonly BonusDef ChainReaction = new BonusDef("CHAIN REACTION", 120f, Scaling.Move, BonusGroup.World);
    public static readonly BonusDef Crossfire = new BonusDef("CROSSFIRE", 200f, Scaling.Move, BonusGroup.World);
    public static readonly BonusDef Spiked = new BonusDef("SPIKED", 80f, Scaling.Move, BonusGroup.World);
    public static readonly BonusDef Melted = new BonusDef("MELTED", 100f, Scaling.Move, BonusGroup.World);
    public static readonly BonusDef Dissolved = new BonusDef("DISSOLVED", 80f, Scaling.Move, BonusGroup.World);
    public static readonly BonusDef Trapped = new BonusDef("TRAPPED", 80f, Scaling.Move, BonusGroup.World);
    /// <summary>
    /// Blasted carries the same name string and value as Kaboom but uses Move scaling. Catalog
    /// keeps only the first entry per name, so at most one of the two appears there; the other
    /// stays reachable only through its field. Kaboom wins whenever reflection returns fields in
    /// declaration order.
    /// </summary>
    public static readonly BonusDef Blasted = new BonusDef("KABOOM", 45f, Scaling.Move, BonusGroup.World);
    /// <summary>
    /// AwMan is worth 0 points but still reaches Catalog. BuildCatalog filters only on Silent and
    /// Group, so a zero value alone never excludes an entry.
    /// </summary>
    public static readonly BonusDef AwMan = new BonusDef("AW MAN", 0f, Scaling.Flat, BonusGroup.World);
    public static readonly BonusDef DominoEffect = new BonusDef("DOMINO EFFECT", 150f, Scaling.Move, BonusGroup.World);
    public static readonly BonusDef ThisIsSparta = new BonusDef("THIS IS SPARTA!", 150f, Scaling.Move, BonusGroup.World);

    /// <summary>
    /// Enemy group. All entries are Action-scaled except ParryThis, which is priced once per move.
    /// </summary>
    public static readonly BonusDef Severed = new BonusDef("SEVERED", 40f, Scaling.Action, BonusGroup.Enemy);
    public static readonly BonusDef BigGame = new BonusDef("BIG GAME", 120f, Scaling.Action, BonusGroup.Enemy);
    public static readonly BonusDef WhitePalace = new BonusDef("WHITE PALACE", 80f, Scaling.Action, BonusGroup.Enemy);
    public static readonly BonusDef StopThief = new BonusDef("STOP, THIEF!", 80f, Scaling.Action, BonusGroup.Enemy);
    public static readonly BonusDef CaughtOffGuard = new BonusDef("CAUGHT OFF GUARD", 60f, Scaling.Action, BonusGroup.Enemy);
    public static readonly BonusDef Flanked = new BonusDef("FLANKED", 60f, Scaling.Action, BonusGroup.Enemy);
    public static readonly BonusDef ParryThis = new BonusDef("PARRY THIS!", 100f, Scaling.Move, BonusGroup.Enemy);
    public static readonly BonusDef ReturnToSender = new BonusDef("RETURN TO SENDER", 120f, Scaling.Action, BonusGroup.Enemy);
    public static readonly BonusDef ThreadTheNeedle = new BonusDef("THREAD THE NEEDLE", 120f, Scaling.Action, BonusGroup.Enemy);

    /// <summary>
    /// Boss group. Finale and Showstopper at 500 are the highest values in the class.
    /// BossBonuses.All is appended to the catalog and may add further Boss entries, but any whose
    /// name matches a field here is dropped in favour of the field.
    /// </summary>
    public static readonly BonusDef Finale = new BonusDef("FINALE", 500f, Scaling.Flat, BonusGroup.Boss);
    public static readonly BonusDef FlawlessVictory = new BonusDef("FLAWLESS VICTORY", 400f, Scaling.Flat, BonusGroup.Boss);
    public static readonly BonusDef Showstopper = new BonusDef("SHOWSTOPPER", 500f, Scaling.Flat, BonusGroup.Boss);
    public static readonly BonusDef Jackpot = new BonusDef("JACKPOT!", 300f, Scaling.Flat, BonusGroup.Boss);
    public static readonly BonusDef GreatEnemyFelled = new BonusDef("GREAT ENEMY FELLED", 300f, Scaling.Flat, BonusGroup.Boss);
    /// <summary>
    /// EnGarde, Staggered, BellRinger and BindBreaker are the Move-scaled Boss entries; the rest of
    /// the group is Flat.
    /// </summary>
    public static readonly BonusDef EnGarde = new BonusDef("EN GARDE!", 150f, Scaling.Move, BonusGroup.Boss);
    public static readonly BonusDef StudentBecomesTheMaster = new BonusDef("STUDENT BECOMES THE MASTER", 300f, Scaling.Flat, BonusGroup.Boss);
    public static readonly BonusDef Staggered = new BonusDef("STAGGERED", 100f, Scaling.Move, BonusGroup.Boss);
    public static readonly BonusDef BellRinger = new BonusDef("BELL RINGER", 150f, Scaling.Move, BonusGroup.Boss);
    public static readonly BonusDef BindBreaker = new BonusDef("BIND BREAKER", 200f, Scaling.Move, BonusGroup.Boss);
    public static readonly BonusDef Unforgiven = new BonusDef("UNFORGIVEN", 200f, Scaling.Flat, BonusGroup.Boss);

    /// <summary>
    /// Combo group. Duet, Trio and Choir double in value at 25, 50 and 100, as do MixedMedia,
    /// Patchwork and Tapestry at 50, 100 and 200. All six are priced per Action.
    /// </summary>
    public static readonly BonusDef Duet = new BonusDef("DUET", 25f, Scaling.Action, BonusGroup.Combo);
    public static readonly BonusDef Trio = new BonusDef("TRIO", 50f, Scaling.Action, BonusGroup.Combo);
    public static readonly BonusDef Choir = new BonusDef("CHOIR", 100f, Scaling.Action, BonusGroup.Combo);
    public static readonly BonusDef MixedMedia = new BonusDef("MIXED MEDIA", 50f, Scaling.Action, BonusGroup.Combo);
    public static readonly BonusDef Patchwork = new BonusDef("PATCHWORK", 100f, Scaling.Action, BonusGroup.Combo);
    public static readonly BonusDef Tapestry = new BonusDef("TAPESTRY", 200f, Scaling.Action, BonusGroup.Combo);
    /// <summary>
    /// Medley, SetPiece, Toolbox, OnBeat and WomboCombo are the Move-scaled Combo entries;
    /// WomboCombo at 300 is the largest.
    /// </summary>
    public static readonly BonusDef Medley = new BonusDef("MEDLEY", 250f, Scaling.Move, BonusGroup.Combo);
    public static readonly BonusDef SetPiece = new BonusDef("SET PIECE", 200f, Scaling.Move, BonusGroup.Combo);
    public static readonly BonusDef Toolbox = new BonusDef("TOOLBOX", 150f, Scaling.Move, BonusGroup.Combo);
    public static readonly BonusDef Pincushion = new BonusDef("PINCUSHION", 80f, Scaling.Action, BonusGroup.Combo);
    public static readonly BonusDef OnBeat = new BonusDef("ON BEAT", 100f, Scaling.Move, BonusGroup.Combo);
    public static readonly BonusDef Hadouken = new BonusDef("HADOUKEN", 80f, Scaling.Action, BonusGroup.Combo);
    public static readonly BonusDef WomboCombo = new BonusDef("WOMBO COMBO", 300f, Scaling.Move, BonusGroup.Combo);
    /// <summary>
    /// The four kill-count entries are Flat at 50, 100, 200 and 300. The step stops doubling at the
    /// last one: 200 to 300 is a rise of 100, not 200.
    /// </summary>
    public static readonly BonusDef DoubleKill = new BonusDef("DOUBLE KILL", 50f, Scaling.Flat, BonusGroup.Combo);
    public static readonly BonusDef TripleKill = new BonusDef("TRIPLE KILL", 100f, Scaling.Flat, BonusGroup.Combo);
    public static readonly BonusDef UltraKill = new BonusDef("ULTRAKILL", 200f, Scaling.Flat, BonusGroup.Combo);
    public static readonly BonusDef Rampage = new BonusDef("RAMPAGE", 300f, Scaling.Flat, BonusGroup.Combo);

    /// <summary>
    /// Declared after the Combo block but assigned to the Air group. Catalog sorts by group before
    /// position, so this entry appears in the Air section after the Air entries enumerated before
    /// it, not beside its Combo neighbours.
    /// </summary>
    public static readonly BonusDef RunForrestRun = new BonusDef("RUN, FORREST, RUN!", 60f, Scaling.Flat, BonusGroup.Air);

    // Reward-stage entry: worth 0 points, ungrouped, tier 4.
    public static readonly BonusDef SilkReward = new BonusDef("SILK", 0f, Scaling.Flat, BonusGroup.None, false, 4);

    /// <summary>
    /// Streak group, all Flat. HoldingTheNote and GitGud are worth 0, yet, like AwMan, they stay in
    /// Catalog because value is not a filter condition.
    /// </summary>
    public static readonly BonusDef Untouchable = new BonusDef("UNTOUCHABLE", 150f, Scaling.Flat, BonusGroup.Streak);
    public static readonly BonusDef HoldingTheNote = new BonusDef("HOLDING THE NOTE", 0f, Scaling.Flat, BonusGroup.Streak);
    public static readonly BonusDef NoStringsAttached = new BonusDef("NO STRINGS ATTACHED", 300f, Scaling.Flat, BonusGroup.Streak);
    public static readonly BonusDef ZeroToHero = new BonusDef("ZERO TO HERO", 300f, Scaling.Flat, BonusGroup.Streak);
    public static readonly BonusDef CurtainCall = new BonusDef("CURTAIN CALL", 150f, Scaling.Flat, BonusGroup.Streak);
    public static readonly BonusDef Perfect = new BonusDef("PERFECT", 300f, Scaling.Flat, BonusGroup.Streak);
    public static readonly BonusDef GitGud = new BonusDef("GIT GUD", 0f, Scaling.Flat, BonusGroup.Streak);

    /// <summary>
    /// Cache behind Catalog. It stays null until the first read, when ??= stores BuildCatalog's
    /// result; later reads return that same list without rebuilding.
    /// </summary>
    private static System.Collections.Generic.List<BonusDef> catalog;

    // Every public bonus plus the boss bonuses, one entry per distinct name, without
    // silent or ungrouped ones; ordered by group, then by declaration order.
    public static System.Collections.Generic.IReadOnlyList<BonusDef> Catalog => catalog ??= BuildCatalog();

    /// <summary>
    /// Builds the list in one LINQ pass. GetFields takes only public static fields, so this private
    /// cache is skipped, and the type check keeps BonusDef fields alone. GetValue(null) reads each
    /// static value, and the boss list is concatenated after them, so on a name clash the field
    /// here wins. GroupBy emits groups in order of each name's first appearance, and First keeps
    /// that earliest entry. The position index is assigned after deduplication. OrderBy is stable,
    /// so within a group, entries keep their enumeration order, and ThenBy makes that explicit.
    /// </summary>
    private static System.Collections.Generic.List<BonusDef> BuildCatalog() =>
        typeof(Bonuses).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
            .Where(f => f.FieldType == typeof(BonusDef))
            .Select(f => (BonusDef)f.GetValue(null))
            .Concat(BossBonuses.All)
            .Where(b => !b.Silent && b.Group != BonusGroup.None)
            .GroupBy(b => b.Name)
            .Select(g => g.First())
            .Select((b, order) => (def: b, order))
            .OrderBy(p => p.def.Group)
            .ThenBy(p => p.order)
            .Select(p => p.def)
            .ToList();

    // Which bonus a kill with each equipped skill or tool earns; null when none.
    public static BonusDef SkillKill(string skill) => skill switch
    {
        "Silk Spear" => Skewered,
        "Thread Sphere" => CycloneSlash,
        "Parry" => CrossCounter,
        "Silk Charge" => Darted,
        "Silk Bomb" => Runic,
        "Silk Boss Needle" => PaleNailed,
        "Silk Soar" => Liftoff,
        _ => null,
    };

    /// <summary>
    /// Tool-to-bonus lookup with exact, case-sensitive matches. Two names map to Slugger and two to
    /// MirrorMatch. A null or unlisted name falls through to the discard arm and returns null, so
    /// callers must handle null before using the result. Four results belong to the Support group
    /// rather than Tool.
    /// </summary>
    public static BonusDef ToolKill(string tool) => tool switch
    {
        "Straight Pin" => Pinned,
        "Tri Pin" => Forked,
        "Sting Shard" => Stung,
        "Tack" => Caltropped,
        "Harpoon" => Longshot,
        "Shakra Ring" => Ringer,
        "Conch Drill" => ShellShocked,
        "WebShot Forge" or "WebShot Architect" => Slugger,
        "Screw Attack" => Screwed,
        "Cogwork Saw" => Roadkill,
        "Cogwork Flier" => Wingman,
        "Rosary Cannon" => FistfulOfRosaries,
        "Lightning Rod" => LightningRod,
        "Silk Snare" => Snared,
        "Brolly Spike" => BuzzCut,
        "Dazzle Bind" or "Dazzle Bind Upgraded" => MirrorMatch,
        "Revenge Crystal" => SubstitutionJutsu,
        "Wisp Lantern" => WillOWisp,
        _ => null,
    };
}

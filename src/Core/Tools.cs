/*
 * Holds the string values that tool hits report and sorts them into pin, trap, multi-shot and
 * curveclaw sets by equality tests. Each field name differs from its value, and only the value is
 * compared, so renaming a field is harmless while changing a value breaks matching.
 */
namespace Stylemeter.Core;

/// <summary>
/// Internal names of the tools a hit can report. Tool identity is tested with these rather
/// than display names, which are localised.
/// </summary>
internal static class Tools
{
    public const string StraightPin = "Straight Pin";
    public const string ThreefoldPin = "Tri Pin";
    public const string StingShard = "Sting Shard";
    public const string Tacks = "Tack";
    public const string Longpin = "Harpoon";
    public const string Curveclaw = "Curve Claws";
    public const string Curvesickle = "Curve Claws Upgraded";
    public const string ThrowingRing = "Shakra Ring";
    public const string Pimpillo = "Pimpilo";
    public const string Conchcutter = "Conch Drill";
    public const string SilkshotForge = "WebShot Forge";
    public const string SilkshotArchitect = "WebShot Architect";
    public const string SilkshotWeaver = "WebShot Weaver";
    /// <summary>
    /// This is the same string that Attacks.Classify assigns as the name for drill hits found by
    /// path, so those hits compare equal to this constant.
    /// </summary>
    public const string DelversDrill = "Screw Attack";
    public const string CogworkWheel = "Cogwork Saw";
    public const string Cogfly = "Cogwork Flier";
    public const string RosaryCannon = "Rosary Cannon";
    public const string Voltvessels = "Lightning Rod";
    public const string Flintslate = "Flintstone";
    public const string FleaBrew = "Flea Brew";
    public const string PlasmiumPhial = "Lifeblood Syringe";
    public const string SnareSetter = "Silk Snare";
    public const string SawtoothCirclet = "Brolly Spike";
    public const string ClawMirror = "Dazzle Bind";
    public const string ClawMirrors = "Dazzle Bind Upgraded";
    public const string MemoryCrystal = "Revenge Crystal";
    public const string WispfireLantern = "Wisp Lantern";

    /// <summary>
    /// Longpin counts as a pin alongside the two pin tools; a null or unknown tool matches none of
    /// these sets.
    /// </summary>
    public static bool IsPin(string tool) =>
        tool == StraightPin || tool == ThreefoldPin || tool == Longpin;

    public static bool IsTrap(string tool) =>
        tool == StingShard || tool == Tacks || tool == SnareSetter;

    /// <summary>
    /// Overlaps IsPin and IsTrap: ThreefoldPin and Tacks are in both, so more than one test can
    /// pass for one tool.
    /// </summary>
    public static bool IsMultiShot(string tool) =>
        tool == ThreefoldPin || tool == Tacks || tool == RosaryCannon || tool == SilkshotForge
            || tool == SilkshotArchitect || tool == SilkshotWeaver;

    public static bool IsCurveclaw(string tool) =>
        tool == Curveclaw || tool == Curvesickle;
}

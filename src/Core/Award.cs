namespace Stylemeter.Core;

/// <summary>
/// One bonus paid: its base points and each multiplier applied, for the log.
/// Total = Base x Thread x Height x Boss x the points multiplier.
/// </summary>
internal struct Award
{
    public float Time;
    public string Name;
    public bool Silent;
    /// <summary>The thread the action wore, or null for an unsourced one.</summary>
    public string Source;
    public float Base;
    public float Thread;
    public float Height;
    public float Boss;
    public float Total;
}

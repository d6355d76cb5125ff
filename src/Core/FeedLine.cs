namespace Stylemeter.Core;

/// <summary>One line of the style feed.</summary>
internal sealed class FeedLine
{
    public string Name;
    /// <summary>
    /// Count is the number of merged repeats. Points is summed across them.
    /// </summary>
    public int Count;
    public float Points;
    public float ExpiresAt;
    /// <summary>
    /// Keeps the highest weight pushed onto the line.
    /// </summary>
    public int Weight;
}

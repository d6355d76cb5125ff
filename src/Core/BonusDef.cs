/*
 * Holds the fixed description of one bonus kind, set once in the constructor, which also picks a
 * weight tier from points unless a non-negative weight is given.
 */
namespace Stylemeter.Core
{
    // One bonus kind.
    // Weight: auto-derived from Points when not specified.
    internal sealed class BonusDef
    {
        public readonly string Name;
        public readonly float Points;
        public readonly Scaling Scaling;
        public readonly BonusGroup Group;
        public readonly bool Silent;
        public readonly int Weight;

        public BonusDef(string name, float points, Scaling scaling, BonusGroup group = BonusGroup.None, bool silent = false, int weight = -1)
        {
            Name = name;
            Points = points;
            Scaling = scaling;
            Group = group;
            Silent = silent;
            // Any negative weight uses the tiers: 250 points gives 2, points under 100 (even
            // negative) give 0, and 300 or more gives 3.
            Weight = weight >= 0 ? weight : (points >= 300f ? 3 : points >= 200f ? 2 : points >= 100f ? 1 : 0);
        }
    }
}

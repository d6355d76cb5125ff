using System.Linq;
using Stylemeter.Core;
using Xunit;

namespace Stylemeter.Tests;

public class BonusesTests
{
    [Fact]
    public void CatalogIsOrderedBySectionThenDeclaration()
    {
        var catalog = Bonuses.Catalog.ToList();
        Assert.All(catalog, b => Assert.False(b.Silent || b.Group == BonusGroup.None, b.Name));
        Assert.True(catalog.Zip(catalog.Skip(1)).All(p => p.First.Group <= p.Second.Group));
        Assert.Equal(BonusGroup.Needle, catalog[0].Group);
        Assert.Same(Bonuses.Kill, catalog[0]);
        // Declared after the combos but grouped as Air, so listed right after GRAZE.
        Assert.Same(Bonuses.RunForrestRun, catalog[catalog.IndexOf(Bonuses.Graze) + 1]);
        // Field boss bonuses come before the named wins.
        Assert.True(catalog.IndexOf(Bonuses.Unforgiven) < catalog.FindIndex(b => b.Name == "WIDOWMAKER"));
    }

    [Fact]
    public void CatalogKeepsTheFirstOfEachName()
    {
        var catalog = Bonuses.Catalog;
        Assert.Equal(catalog.Count, catalog.Select(b => b.Name).Distinct().Count());
        Assert.Same(Bonuses.Kaboom, catalog.Single(b => b.Name == "KABOOM"));
        // Names compare case-sensitively: the silent "pogo" is left out, "POGO" stays.
        Assert.Contains(Bonuses.PogoChain, catalog);
    }
}

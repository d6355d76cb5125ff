/*
 * Checks that StyleSettings' disabled-name set round-trips through its text form, and that Changed
 * fires only when a value really changes.
 */
using System.Collections.Generic;
using Stylemeter.Core;
using Xunit;

namespace Stylemeter.Tests;

public class StyleSettingsTests
{
    [Fact]
    public void DisabledTextRoundTrips()
    {
        var settings = new StyleSettings();
        settings.Disable(new List<string> { "TAUNT", "RUN, FORREST, RUN!", "KILL" });
        // Names come back sorted and joined by '|', so a name holding commas survives.
        Assert.Equal("KILL|RUN, FORREST, RUN!|TAUNT", settings.DisabledText);

        var loaded = new StyleSettings();
        loaded.LoadDisabled("CLASH");
        // Each load replaces the whole set, so CLASH from the first load is enabled again.
        loaded.LoadDisabled(settings.DisabledText);
        Assert.Equal(settings.DisabledText, loaded.DisabledText);
        Assert.True(loaded.IsEnabled("CLASH"));
        Assert.False(loaded.IsEnabled("RUN, FORREST, RUN!"));

        loaded.LoadDisabled("");
        Assert.Equal("", loaded.DisabledText);
        Assert.True(loaded.IsEnabled("KILL"));
    }

    [Fact]
    public void ChangedFiresOnlyOnARealChange()
    {
        var settings = new StyleSettings();
        var changes = 0;
        settings.Changed += () => changes++;

        settings.PointsMultiplier = 1f;
        settings.Enable(new List<string> { "KILL" });
        // Setting the multiplier to 1 and enabling an already enabled name count as no change.
        Assert.Equal(0, changes);

        settings.PointsMultiplier = 2f;
        settings.Disable(new List<string> { "KILL" });
        settings.Disable(new List<string> { "KILL" });
        settings.Toggle("KILL");
        // Three changes count: the multiplier to 2, the first Disable, and the Toggle back on. The
        // repeated Disable does not count.
        Assert.Equal(3, changes);
        Assert.True(settings.IsEnabled("KILL"));
    }
}

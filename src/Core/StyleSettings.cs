using System;
using System.Collections.Generic;
using System.Linq;

namespace Stylemeter.Core;

/// <summary>
/// What the player chose: the points multiplier, the silk reward, and the bonuses switched off.
/// Changed fires only on a real change, which keeps the two-way binding with the config from
/// looping.
/// </summary>
internal sealed class StyleSettings
{
    private readonly HashSet<string> disabled = new(StringComparer.Ordinal);
    private float pointsMultiplier = 1f;

    public event Action Changed;

    public float PointsMultiplier
    {
        get => pointsMultiplier;
        set
        {
            if (value == pointsMultiplier) return;
            pointsMultiplier = value;
            Changed?.Invoke();
        }
    }

    public bool IsSilkRewardOn { get; set; } = true;

    /// <summary>The switched-off names joined by "|", the config's format, in ordinal order.</summary>
    public string DisabledText => string.Join("|", disabled.OrderBy(n => n, StringComparer.Ordinal));

    public bool IsEnabled(string name) => !disabled.Contains(name);

    public void Toggle(string name)
    {
        if (!disabled.Remove(name)) disabled.Add(name);
        Changed?.Invoke();
    }

    public void Enable(IEnumerable<string> names)
    {
        var changed = false;
        foreach (var name in names) changed |= disabled.Remove(name);
        if (changed) Changed?.Invoke();
    }

    public void Disable(IEnumerable<string> names)
    {
        var changed = false;
        foreach (var name in names) changed |= disabled.Add(name);
        if (changed) Changed?.Invoke();
    }

    /// <summary>
    /// Replaces what is off with the names in the config's text. Raises nothing: the text came
    /// from the config, so there is nothing to write back.
    /// </summary>
    public void LoadDisabled(string text)
    {
        disabled.Clear();
        if (string.IsNullOrEmpty(text)) return;
        foreach (var name in text.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            disabled.Add(name);
    }
}

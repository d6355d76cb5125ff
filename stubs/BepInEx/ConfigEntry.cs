// Stand-in for BepInEx's config entry (BepInEx.Configuration): a typed value that saves its file when changed.
using System;
using System.Globalization;

namespace BepInEx.Configuration;

public abstract class ConfigEntryBase {
    public string Section { get; }
    public string Key { get; }
    public ConfigDescription Description { get; }
    public abstract object DefaultValue { get; }
    public abstract Type SettingType { get; }

    protected ConfigEntryBase(string section, string key, ConfigDescription description) {
        Section = section;
        Key = key;
        Description = description;
    }

    public abstract string GetSerializedValue();
    public abstract void SetSerializedValue(string text);

    internal static string Serialize(object value) =>
        value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
}

public sealed class ConfigEntry<T> : ConfigEntryBase {
    readonly ConfigFile file;
    readonly T defaultValue;
    T value;

    public event EventHandler SettingChanged;

    internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, ConfigDescription description)
        : base(section, key, description) {
        this.file = file;
        this.defaultValue = defaultValue;
        value = defaultValue;
    }

    public override object DefaultValue => defaultValue;
    public override Type SettingType => typeof(T);

    public T Value {
        get => value;
        set {
            var accepted = Description.AcceptableValues is { } range ? (T)range.Clamp(value) : value;
            if (Equals(this.value, accepted)) return;
            this.value = accepted;
            file.Save();
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public override string GetSerializedValue() => Serialize(value);

    // A value the file cannot hold as T is ignored, as a hand-edited typo would be.
    public override void SetSerializedValue(string text) {
        // Only a FormatException is swallowed here, so an overflowing number or an enum setting
        // throws. BepInEx catches any parse failure, logs a warning and keeps the old value.
        try {
            Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        } catch (FormatException) {
        }
    }
}

// Stand-in for BepInEx's config file (BepInEx.Configuration): binds entries to a plain-text .cfg and keeps it saved.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration;

public class ConfigFile {
    readonly BepInPlugin owner;
    readonly List<ConfigEntryBase> entries = new();
    Dictionary<string, string> fileValues = new();

    public string ConfigFilePath { get; }

    public ConfigFile(string path, BepInPlugin owner) {
        ConfigFilePath = path;
        this.owner = owner;
        fileValues = Read();
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
        Bind(section, key, defaultValue, new ConfigDescription(description));

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription) {
        if (entries.FirstOrDefault(e => e.Section == section && e.Key == key) is ConfigEntry<T> bound) return bound;
        var entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription);
        entries.Add(entry);
        if (fileValues.TryGetValue(section + "\n" + key, out var text)) entry.SetSerializedValue(text);
        Save();
        return entry;
    }

    // Reads the file again and sets every bound entry from it, as a config manager does when it applies an edit.
    public void Reload() {
        fileValues = Read();
        foreach (var entry in entries.ToList())
            if (fileValues.TryGetValue(entry.Section + "\n" + entry.Key, out var text)) entry.SetSerializedValue(text);
    }

    /// <summary>
    /// Only bound entries are written, so a value in the file whose key nothing has bound yet is
    /// dropped. BepInEx keeps such orphaned entries and writes them back.
    /// </summary>
    public void Save() {
        var text = new StringBuilder();
        text.AppendLine($"## Settings file was created by plugin {owner.Name} v{owner.Version}");
        text.AppendLine($"## Plugin GUID: {owner.GUID}");
        foreach (var section in entries.GroupBy(e => e.Section)) {
            text.AppendLine().AppendLine($"[{section.Key}]");
            foreach (var entry in section) {
                text.AppendLine();
                foreach (var line in entry.Description.Description.Split('\n')) text.AppendLine("## " + line);
                text.AppendLine($"# Setting type: {entry.SettingType.Name}");
                text.AppendLine($"# Default value: {ConfigEntryBase.Serialize(entry.DefaultValue)}");
                if (entry.Description.AcceptableValues != null)
                    text.AppendLine(entry.Description.AcceptableValues.ToDescriptionString());
                text.AppendLine($"{entry.Key} = {entry.GetSerializedValue()}");
            }
        }
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
        File.WriteAllText(ConfigFilePath, text.ToString());
    }

    Dictionary<string, string> Read() {
        var values = new Dictionary<string, string>();
        if (!File.Exists(ConfigFilePath)) return values;
        string section = "";
        foreach (var raw in File.ReadAllLines(ConfigFilePath)) {
            var line = raw.Trim();
            if (line.StartsWith("[") && line.EndsWith("]")) section = line[1..^1];
            else if (!line.StartsWith("#") && line.IndexOf('=') is > 0 and var eq)
                values[section + "\n" + line[..eq].Trim()] = line[(eq + 1)..].Trim();
        }
        return values;
    }
}

// Stand-in for BepInEx's plug-in attribute (BepInEx): the id, name and version the loader reads.
using System;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute {
    public string GUID { get; }
    public string Name { get; }
    public string Version { get; }

    public BepInPlugin(string GUID, string Name, string Version) {
        this.GUID = GUID;
        this.Name = Name;
        this.Version = Version;
    }
}

// Stand-in for BepInEx's plug-in base class (BepInEx): hands the plug-in its logger and its config file.
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

public abstract class BaseUnityPlugin : MonoBehaviour {
    public ManualLogSource Logger { get; }
    public ConfigFile Config { get; }

    protected BaseUnityPlugin() {
        var info = GetType().GetCustomAttribute<BepInPlugin>();
        Logger = new ManualLogSource(info.Name);
        Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), info);
    }
}

// Stand-in for BepInEx's folder paths (BepInEx): the loader's root folder and its config folder.
using System;
using System.IO;

namespace BepInEx;

public static class Paths {
    public static string BepInExRootPath { get; private set; } = Path.Combine(Environment.CurrentDirectory, "BepInEx");
    public static string ConfigPath => Path.Combine(BepInExRootPath, "config");

    // Set by the host before any plug-in loads.
    public static void SetRoot(string path) => BepInExRootPath = Path.GetFullPath(path);
}

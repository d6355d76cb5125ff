// Stand-in for BepInEx's log source (BepInEx.Logging): one console line a message, in BepInEx's manner.
using System;

namespace BepInEx.Logging;

public class ManualLogSource {
    public string SourceName { get; }

    public ManualLogSource(string sourceName) => SourceName = sourceName;

    public void LogInfo(object data) => Log("Info", data);
    public void LogWarning(object data) => Log("Warning", data);
    public void LogError(object data) => Log("Error", data);

    void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName}] {data}");
}

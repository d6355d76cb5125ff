// Stand-in for Unity's frame loop and Time (UnityEngine); PlayerLoop.RunFrame is not a Unity API, the example drives it.
using System.Collections.Generic;

namespace UnityEngine;

public static class Time {
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float unscaledTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static int frameCount { get; internal set; }
    public static float timeScale { get; set; } = 1f;
}

public static class PlayerLoop {
    // One frame: Time advances, Start runs before a behaviour's first Update, then Update, then pending destroys.
    public static void RunFrame(float deltaTime) {
        Object.FlushDestroyed(); // what was destroyed between frames goes first
        Time.frameCount++;
        Time.unscaledDeltaTime = deltaTime;
        Time.unscaledTime += deltaTime;
        Time.deltaTime = deltaTime * Time.timeScale;
        Time.time += Time.deltaTime;

        var frame = new List<MonoBehaviour>();
        foreach (var o in Object.liveObjects)
            if (o is MonoBehaviour b && b.isActiveAndEnabled) frame.Add(b);
        foreach (var b in frame)
            if (!b.didStart && b.isActiveAndEnabled) {
                b.didStart = true;
                Messages.Send(b, "Start");
            }
        foreach (var b in frame)
            if (b.didStart && b.isActiveAndEnabled) Messages.Send(b, "Update");
        Object.FlushDestroyed();
    }
}

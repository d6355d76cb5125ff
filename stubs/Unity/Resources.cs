// Stand-in for Unity's Resources and SystemInfo (UnityEngine).
using System;
using UnityEngine.Rendering;

namespace UnityEngine;

public static class Resources {
    // Every live object of the type: inactive objects and assets included.
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.AllOfType<T>();

    // Made on first request, then found by name.
    public static T GetBuiltinResource<T>(string path) where T : Object {
        foreach (var o in Object.AllOfType<T>()) if (o.name == path) return o;
        var made = (T)Activator.CreateInstance(typeof(T), true);
        made.name = path;
        return made;
    }
}

public static class SystemInfo {
    public static CopyTextureSupport copyTextureSupport => CopyTextureSupport.Basic;
}

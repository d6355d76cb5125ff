// Stand-in for Unity's Object (UnityEngine): live registry, instance ids, the "destroyed is null" test, Destroy and finds.
using System;
using System.Collections.Generic;

namespace UnityEngine;

[Flags]
public enum HideFlags { DontSave = 52, HideAndDontSave = 61 }

public enum FindObjectsSortMode { None }

public class UnityException : Exception {
    public UnityException(string message) : base(message) { }
}

public partial class Object {
    // Every live Object in creation order; destroyed ones are dropped.
    internal static readonly List<Object> liveObjects = new();
    static readonly List<Object> pending = new();
    static int lastId;

    int id;
    string objectName = "";
    internal bool wasDestroyed;

    public Object() { Register(); }

    void Register() {
        id = ++lastId;
        wasDestroyed = false;
        liveObjects.Add(this);
    }

    public virtual string name { get => objectName; set => objectName = value; }
    public HideFlags hideFlags { get; set; }
    public int GetInstanceID() => id;

    public override string ToString() => name + " (" + GetType().FullName + ")";
    public override int GetHashCode() => id;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

    // Unity's null meaning: a destroyed object tests false and equals null.
    public static implicit operator bool(Object exists) => exists is not null && !exists.wasDestroyed;

    public static bool operator ==(Object x, Object y) {
        if (x is null || y is null) return !x && !y;
        return ReferenceEquals(x, y);
    }

    public static bool operator !=(Object x, Object y) => !(x == y);

    // Destroy takes effect at the end of the frame (PlayerLoop.RunFrame), as in Unity.
    public static void Destroy(Object obj) {
        if (obj && !pending.Contains(obj)) pending.Add(obj);
    }

    public static void DestroyImmediate(Object obj) {
        if (!obj) return;
        obj.DestroyNow();
        Compact();
    }

    internal static void FlushDestroyed() {
        while (pending.Count > 0) {
            var batch = pending.ToArray();
            pending.Clear();
            foreach (var obj in batch) if (obj) obj.DestroyNow();
        }
        Compact();
    }

    internal static void Compact() => liveObjects.RemoveAll(o => o.wasDestroyed);

    // Sends the messages and marks this (and what goes with it) destroyed.
    internal virtual void DestroyNow() { wasDestroyed = true; }

    public static void DontDestroyOnLoad(Object target) {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (go) go.transform.root.gameObject.keepOnLoad = true;
    }

    // Scene objects on active GameObjects; assets and DontSave objects are not found.
    public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object {
        var found = new List<T>();
        foreach (var o in liveObjects) {
            if (o.wasDestroyed || o is not T t || (o.hideFlags & HideFlags.DontSave) != 0) continue;
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go is null ? o is Component : !go.activeInHierarchy || (go.hideFlags & HideFlags.DontSave) != 0) continue;
            found.Add(t);
        }
        return found.ToArray();
    }

    internal static T[] AllOfType<T>() {
        var found = new List<T>();
        foreach (var o in liveObjects) if (!o.wasDestroyed && o is T t) found.Add(t);
        return found.ToArray();
    }

    // A copy of this object registered as a new one; a type whose copy must not share mutable state overrides it.
    protected internal virtual Object CloneObject() {
        var copy = (Object)MemberwiseClone();
        copy.Register();
        return copy;
    }
}

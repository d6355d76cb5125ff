// Stand-in for Unity's GameObject (UnityEngine): components, activation with Awake/OnEnable/OnDisable, finds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object {
    internal readonly List<Component> components = new();
    internal bool keepOnLoad;

    public GameObject(string name) : this(name, Type.EmptyTypes) { }

    public GameObject(string name, params Type[] components) : this(name, true) {
        bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
        SetTransform(rect ? new RectTransform() : new Transform());
        Transform.roots.Add(transform);
        foreach (var type in components) if (type != typeof(RectTransform)) AddComponent(type);
    }

    // A bare object without a transform, for Instantiate.
    internal GameObject(string name, bool bare) { this.name = name; }

    public Transform transform { get; internal set; }
    /// <summary>
    /// Any int is stored here, while Unity accepts only layers 0 to 31 and rejects others with an
    /// error.
    /// </summary>
    public int layer { get; set; }
    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

    void SetTransform(Transform t) {
        t.gameObject = this;
        transform = t;
        if (components.Count > 0) components[0] = t; else components.Add(t);
    }

    public void SetActive(bool value) {
        if (activeSelf == value) return;
        bool was = activeInHierarchy;
        activeSelf = value;
        if (was != activeInHierarchy) PropagateActive(value, true);
    }

    // Awake/OnEnable (on) or OnDisable (off) through the part of the subtree that changed.
    internal void PropagateActive(bool on, bool top) {
        if (!top && !activeSelf) return;
        foreach (var c in components.ToArray())
            if (c is Behaviour b && !b.wasDestroyed) {
                if (on) b.RunEnable(); else b.RunDisable();
                if (on && !activeInHierarchy) return; // an Awake switched it off again
            }
        foreach (var child in transform.children.ToArray()) child.gameObject.PropagateActive(on, false);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type) {
        if (typeof(Transform).IsAssignableFrom(type)) {
            if (type == typeof(RectTransform) && transform is not RectTransform) UseRectTransform();
            return type.IsInstanceOfType(transform) ? transform : null;
        }
        foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var need in required.types)
                if (need != null && GetComponent(need) == null) AddComponent(need);
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = this;
        components.Add(c);
        if (c is Behaviour b && activeInHierarchy) b.RunEnable();
        return c;
    }

    // The RectTransform takes the Transform's place, keeping its values, parent and children.
    void UseRectTransform() {
        Transform old = transform, rect = new RectTransform();
        rect.localPosition = old.localPosition;
        rect.localRotation = old.localRotation;
        rect.localScale = old.localScale;
        rect.parentT = old.parentT;
        rect.children = old.children;
        foreach (var child in rect.children) child.parentT = rect;
        var siblings = old.parentT is null ? Transform.roots : old.parentT.children;
        siblings[siblings.IndexOf(old)] = rect;
        old.wasDestroyed = true;
        SetTransform(rect);
        Compact();
    }

    public T GetComponent<T>() {
        foreach (var c in components) if (c is T t) return t;
        return default;
    }

    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive) => InChildren<T>(includeInactive, true).FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren<T>(includeInactive, false).ToArray();

    List<T> InChildren<T>(bool includeInactive, bool first) {
        var found = new List<T>();
        if (includeInactive || activeInHierarchy) Collect(found, includeInactive, first);
        return found;
    }

    void Collect<T>(List<T> found, bool includeInactive, bool first) {
        foreach (var c in components)
            if (c is T t) { found.Add(t); if (first) return; }
        foreach (var child in transform.children) {
            if (!includeInactive && !child.gameObject.activeSelf) continue;
            child.gameObject.Collect(found, includeInactive, first);
            if (first && found.Count > 0) return;
        }
    }

    public T GetComponentInParent<T>() {
        for (var t = transform; t is not null; t = t.parentT)
            if (t.gameObject.activeInHierarchy)
                if (t.gameObject.GetComponent<T>() is T found) return found;
        return default;
    }

    // Active objects only; a name with slashes is a path from a root.
    public static GameObject Find(string name) {
        string path = name.TrimStart('/');
        int slash = path.IndexOf('/');
        foreach (var root in Transform.roots.ToArray()) {
            if (!root.gameObject.activeInHierarchy) continue;
            if (slash < 0) {
                if (FindIn(root, path) is GameObject go) return go;
            } else if (root.name == path.Substring(0, slash)) {
                var t = root.Find(path.Substring(slash + 1));
                if (t && t.gameObject.activeInHierarchy) return t.gameObject;
            }
        }
        return null;
    }

    static GameObject FindIn(Transform t, string name) {
        if (!t.gameObject.activeSelf) return null;
        if (t.name == name) return t.gameObject;
        foreach (var child in t.children) if (FindIn(child, name) is GameObject go) return go;
        return null;
    }

    internal override void DestroyNow() {
        if (wasDestroyed) return;
        if (activeInHierarchy) PropagateActive(false, true);
        var parent = transform.parentT;
        KillTree();
        if (parent is null) Transform.roots.Remove(transform); else parent.children.Remove(transform);
    }

    void KillTree() {
        foreach (var child in transform.children.ToArray()) child.gameObject.KillTree();
        foreach (var c in components.ToArray()) {
            if (c is Behaviour b && b.didAwake && !b.wasDestroyed) Messages.Send(b, "OnDestroy");
            c.wasDestroyed = true;
        }
        wasDestroyed = true;
    }
}

// Stand-in for Unity's Component and RequireComponent (UnityEngine): a part of a GameObject.
using System;

namespace UnityEngine;

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject?.transform;
    public override string name {
        get => gameObject is null ? base.name : gameObject.name;
        set { if (gameObject is null) base.name = value; else gameObject.name = value; }
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

    internal override void DestroyNow() {
        if (wasDestroyed) return;
        if (this is Behaviour b) {
            b.RunDisable();
            if (b.didAwake) Messages.Send(b, "OnDestroy");
        }
        gameObject?.components.Remove(this);
        wasDestroyed = true;
    }
}

// AddComponent adds the required components first (RectTransform replaces the Transform).
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute {
    internal readonly Type[] types;
    /// <summary>
    /// Only the one-type constructor exists here, while Unity also accepts two or three required
    /// types.
    /// </summary>
    public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
}

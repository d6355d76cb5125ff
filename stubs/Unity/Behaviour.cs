// Stand-in for Unity's Behaviour and MonoBehaviour (UnityEngine): enabled state and the messages called by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Behaviour : Component {
    bool isEnabled = true;
    internal bool didAwake, didStart, didEnable;

    public bool enabled {
        get => isEnabled;
        set {
            if (isEnabled == value) return;
            isEnabled = value;
            if (!value) RunDisable();
            else if (gameObject is not null && gameObject.activeInHierarchy) RunEnable();
        }
    }

    public bool isActiveAndEnabled => isEnabled && !wasDestroyed && gameObject is not null && gameObject.activeInHierarchy;

    // Awake once, then OnEnable if enabled; called when the object is (or becomes) active in the hierarchy.
    internal void RunEnable() {
        if (!didAwake) {
            didAwake = true;
            Messages.Send(this, "Awake");
        }
        if (isEnabled && !didEnable && !wasDestroyed && gameObject.activeInHierarchy) {
            didEnable = true;
            Messages.Send(this, "OnEnable");
        }
    }

    internal void RunDisable() {
        if (!didEnable) return;
        didEnable = false;
        Messages.Send(this, "OnDisable");
    }
}

public class MonoBehaviour : Behaviour { }

// Unity's messages: a parameterless method of that name at any visibility, on the type or a base type.
internal static class Messages {
    static readonly Dictionary<(Type, string), MethodInfo> found = new();

    internal static MethodInfo Find(Type type, string message) {
        if (found.TryGetValue((type, message), out var method)) return method;
        for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, Type.EmptyTypes, null);
        return found[(type, message)] = method;
    }

    // An exception in a message is logged and the caller goes on, as in Unity.
    internal static void Send(Behaviour target, string message) {
        var method = Find(target.GetType(), message);
        if (method == null) return;
        try {
            method.Invoke(target, null);
        } catch (TargetInvocationException e) {
            Console.Error.WriteLine(e.InnerException);
        }
    }
}

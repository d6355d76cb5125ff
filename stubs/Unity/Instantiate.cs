// Stand-in for Unity's Object.Instantiate (UnityEngine): copies a GameObject with its hierarchy and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public partial class Object {
    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject go = original as GameObject ?? (original as Component)?.gameObject;
        if (go is null) {
            var copy = original.CloneObject();
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }
        var map = new Dictionary<Object, Object>();
        GameObject root = CopyTree(go, map);
        root.name = go.name + "(Clone)";
        foreach (var pair in map)
            if (pair.Value is Component c) RemapFields(c, map);
        if (parent) root.transform.SetParent(parent, false);
        if (root.activeInHierarchy) root.PropagateActive(true, true);
        return (T)map[original];
    }

    // Each component copied field by field; children follow in sibling order.
    static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map) {
        var to = new GameObject(from.name, true) { layer = from.layer };
        to.activeSelf = from.activeSelf;
        map[from] = to;
        foreach (var c in from.components) {
            var copy = (Component)c.CloneObject();
            copy.gameObject = to;
            if (copy is Behaviour b) b.didAwake = b.didStart = b.didEnable = false;
            if (copy is Transform t) {
                t.parentT = null;
                t.children = new List<Transform>();
                to.transform = t;
                Transform.roots.Add(t);
            }
            to.components.Add(copy);
            map[c] = copy;
        }
        foreach (var child in from.transform.children)
            CopyTree(child.gameObject, map).transform.SetParent(to.transform, false);
        return to;
    }

    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

    /// <summary>
    /// Every instance field below the Unity base types is gathered, including private ones without
    /// SerializeField; Unity's Instantiate copies and remaps only serialized fields.
    /// </summary>
    static FieldInfo[] FieldsOf(Type type) {
        if (fieldCache.TryGetValue(type, out var found)) return found;
        var list = new List<FieldInfo>();
        // The stand-in's own bookkeeping (gameObject, parent, children, flags) is not remapped here.
        for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string))
                    list.Add(f);
        return fieldCache[type] = list.ToArray();
    }

    // References to objects inside the copied hierarchy point to their copies, as Unity does.
    static void RemapFields(object target, Dictionary<Object, Object> map, int depth = 0) {
        foreach (var f in FieldsOf(target.GetType())) {
            object value = f.GetValue(target);
            object remapped = Remap(value, map, depth);
            if (!ReferenceEquals(value, remapped) || (value != null && value.GetType().IsValueType)) f.SetValue(target, remapped);
        }
    }

    static object Remap(object value, Dictionary<Object, Object> map, int depth) {
        switch (value) {
            case null: return null;
            case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
            // A UnityEvent field gets a new empty event here, so its persistent listeners are
            // lost; Unity's Instantiate copies them with the rest of the serialized data.
            case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
            case Array array when depth < 3: {
                var result = (Array)array.Clone();
                var element = array.GetType().GetElementType();
                if (!element.IsPrimitive && element != typeof(string))
                    for (int i = 0; i < result.Length; i++) result.SetValue(Remap(result.GetValue(i), map, depth + 1), i);
                return result;
            }
            case IList list when depth < 3 && list.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>): {
                var result = (IList)Activator.CreateInstance(list.GetType());
                foreach (var item in list) result.Add(Remap(item, map, depth + 1));
                return result;
            }
        }
        var type = value.GetType();
        if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && depth < 3 && type.Namespace != "UnityEngine")
            RemapFields(value, map, depth + 1); // the boxed struct is changed in place
        return value;
    }
}

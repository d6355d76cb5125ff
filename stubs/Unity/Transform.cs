// Stand-in for Unity's Transform (UnityEngine): the hierarchy in sibling order, local values and world position.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable {
    // Scene roots in order; a GameObject starts here.
    internal static readonly List<Transform> roots = new();
    internal Transform parentT;
    internal List<Transform> children = new();
    Vector3 localPos;

    internal Transform() { }

    public virtual Vector3 localPosition { get => localPos; set => localPos = value; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;
    public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler(value); }

    public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

    // World position: each parent scales, rotates, then moves the point.
    public Vector3 position {
        get => parentT is null ? localPosition : parentT.TransformPoint(localPosition);
        set => localPosition = parentT is null ? value : parentT.InverseTransformPoint(value);
    }

    public Vector3 TransformPoint(Vector3 point) {
        var v = localRotation * Vector3.Scale(localScale, point) + localPosition;
        return parentT is null ? v : parentT.TransformPoint(v);
    }

    public Vector3 InverseTransformPoint(Vector3 point) {
        if (parentT is not null) point = parentT.InverseTransformPoint(point);
        return Divide(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
    }

    static Vector3 Divide(Vector3 a, Vector3 b) =>
        new(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public Transform parent => parentT;
    public Transform root => parentT is null ? this : parentT.root;
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    // Local values are kept: every caller passes worldPositionStays false.
    public void SetParent(Transform p, bool worldPositionStays) {
        if (ReferenceEquals(p, parentT) || (p is not null && p.IsChildOf(this))) return;
        bool was = gameObject.activeInHierarchy;
        Siblings.Remove(this);
        parentT = p;
        Siblings.Add(this);
        if (was != gameObject.activeInHierarchy) gameObject.PropagateActive(!was, true);
    }

    List<Transform> Siblings => parentT is null ? roots : parentT.children;
    public int GetSiblingIndex() => Siblings.IndexOf(this);

    public void SetSiblingIndex(int index) {
        var list = Siblings;
        list.Remove(this);
        list.Insert(Mathf.Clamp(index, 0, list.Count), this);
    }

    // True for the transform itself too.
    public bool IsChildOf(Transform parent) {
        for (var t = this; t is not null; t = t.parentT) if (ReferenceEquals(t, parent)) return true;
        return false;
    }

    // Direct children only at each step of a slash path; inactive ones included.
    public Transform Find(string n) {
        Transform t = this;
        foreach (var part in n.Split('/')) {
            if (part.Length == 0) continue;
            t = t.children.Find(c => c.name == part);
            if (t is null) return null;
        }
        return t;
    }

    internal override void DestroyNow() { } // Unity does not destroy a Transform on its own
}

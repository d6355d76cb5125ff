// Stand-in for Unity's RectTransform and RectTransformUtility (UnityEngine): anchors, pivot and the rect relations.
namespace UnityEngine;

public sealed class RectTransform : Transform {
    internal RectTransform() { }

    public Vector2 anchorMin { get; set; } = new(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new(0.5f, 0.5f);
    public Vector2 pivot { get; set; } = new(0.5f, 0.5f);
    // The pivot's position from the anchor point (the pivot-weighted point between the anchors).
    public Vector2 anchoredPosition { get; set; }
    public Vector2 sizeDelta { get; set; } = new(100f, 100f);

    Rect ParentRect => parentT is RectTransform p ? p.rect : default;

    Vector2 AnchorPoint {
        get {
            Rect p = ParentRect;
            return p.position + Vector2.Scale(p.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));
        }
    }

    public override Vector3 localPosition {
        get {
            Vector2 v = AnchorPoint + anchoredPosition;
            return new Vector3(v.x, v.y, base.localPosition.z);
        }
        set {
            anchoredPosition = (Vector2)value - AnchorPoint;
            base.localPosition = new Vector3(0f, 0f, value.z);
        }
    }

    // Local to the pivot: size = sizeDelta + parent size × anchor span.
    public Rect rect {
        get {
            Vector2 size = sizeDelta + Vector2.Scale(ParentRect.size, anchorMax - anchorMin);
            return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        }
    }

    public Vector2 offsetMin {
        get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
        set {
            Vector2 change = value - offsetMin;
            sizeDelta -= change;
            anchoredPosition += Vector2.Scale(change, Vector2.one - pivot);
        }
    }

    public Vector2 offsetMax {
        get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
        set {
            Vector2 change = value - offsetMax;
            sizeDelta += change;
            anchoredPosition += Vector2.Scale(change, pivot);
        }
    }
}

// Screen coordinates are world coordinates here (an overlay canvas at the origin, scale 1).
public static class RectTransformUtility {
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
        localPoint = rect.InverseTransformPoint(screenPoint);
        return true;
    }
}

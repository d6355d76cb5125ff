// Stand-in for Unity's Rect and Bounds (UnityEngine).
namespace UnityEngine;

public struct Rect {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    /// <summary>
    /// position and size are read-only here, whereas Unity's Rect lets both be set.
    /// </summary>
    public Vector2 position => new(x, y);
    public Vector2 size => new(width, height);

    public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
}

public struct Bounds {
    public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

    public Vector3 center { get; set; }
    public Vector3 size { get; set; }
    public Vector3 extents => size * 0.5f;
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
}

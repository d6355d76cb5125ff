// Stand-in for Unity's Physics2D queries and contact types (UnityEngine, 2D physics).
namespace UnityEngine;

public struct ContactFilter2D {
    public bool useLayerMask { get; set; }
    public bool useTriggers { get; set; }
}

public struct ContactPoint2D {
    public ContactPoint2D(Vector2 normal) { this.normal = normal; }

    public Vector2 normal { get; }
}

public class Collision2D {
    readonly ContactPoint2D[] contacts;

    public Collision2D(GameObject gameObject, params ContactPoint2D[] contacts) {
        this.gameObject = gameObject;
        this.contacts = contacts ?? new ContactPoint2D[0];
    }

    public GameObject gameObject { get; }
    public int contactCount => contacts.Length;
    public ContactPoint2D GetContact(int index) => contacts[index];
}

public static class Physics2D {
    // Live enabled colliders on active objects whose bounds overlap the box (axis-aligned; angle and filter ignored).
    public static int OverlapBox(Vector2 point, Vector2 size, float angle, ContactFilter2D contactFilter, Collider2D[] results) {
        Vector2 min = point - size * 0.5f, max = point + size * 0.5f;
        int count = 0;
        foreach (var collider in Object.AllOfType<Collider2D>()) {
            if (count >= results.Length) break;
            if (!collider.isActiveAndEnabled) continue;
            Bounds b = collider.bounds;
            // A circle or rotated box counts as soon as its bounding box touches the query box,
            // unlike Unity, which tests the collider's actual shape.
            if (b.min.x <= max.x && b.max.x >= min.x && b.min.y <= max.y && b.max.y >= min.y) results[count++] = collider;
        }
        return count;
    }
}

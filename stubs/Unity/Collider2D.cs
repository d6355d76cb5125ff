// Stand-in for Unity's Collider2D, BoxCollider2D, Rigidbody2D (UnityEngine, 2D physics): plain holders, no simulation.
namespace UnityEngine;

public enum RigidbodyType2D { Dynamic }

public class Collider2D : Behaviour {
    public virtual Bounds bounds => new(transform.position, Vector3.zero);
}

public class BoxCollider2D : Collider2D {
    public Vector2 size { get; set; } = Vector2.one;

    // Axis-aligned: the box centre through the transform, its size times the world scale.
    public override Bounds bounds {
        get {
            Vector3 scale = transform.lossyScale;
            return new Bounds(transform.position,
                new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
        }
    }
}

public sealed class Rigidbody2D : Component {
    public RigidbodyType2D bodyType { get; set; }
    public float gravityScale { get; set; } = 1f;
    public Vector2 linearVelocity { get; set; }
}

// Stand-in for Unity's Sprite (UnityEngine): a texture region.
namespace UnityEngine;

public enum SpriteMeshType { FullRect, Tight }

public sealed class Sprite : Object {
    Sprite() { }

    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
        Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero);

    /// <summary>
    /// Keeps no pivot, pixelsPerUnit or border, unlike Unity's Sprite.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude,
        SpriteMeshType meshType, Vector4 border) => new Sprite {
        texture = texture, rect = rect,
    };
}

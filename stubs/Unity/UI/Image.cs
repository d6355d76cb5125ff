// Stand-in for Unity's Image (UnityEngine.UI): a sprite and how it is laid out.
namespace UnityEngine.UI;

public class Image : MaskableGraphic {
    public enum Type { Sliced }

    public Sprite sprite { get; set; }
    public Type type { get; set; }
    public bool preserveAspect { get; set; }
    public float pixelsPerUnitMultiplier { get; set; } = 1f;
}

// Stand-in for TextMeshPro's enums and VertexGradient (TMProOld).
namespace TMProOld;

/// <summary>
/// Only Normal and SmallCaps exist here; TextMeshPro also defines Bold, Italic and others.
/// </summary>
[System.Flags]
public enum FontStyles { Normal = 0, SmallCaps = 32 }

public enum TextAlignmentOptions { TopLeft = 257, BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, MidlineRight = 4100 }

public enum TextOverflowModes { Overflow }

[System.Flags]
public enum TMP_VertexDataUpdateFlags { Colors32 = 16 }

public struct VertexGradient {
    public UnityEngine.Color topLeft, topRight, bottomLeft, bottomRight;

    public VertexGradient(UnityEngine.Color color) {
        topLeft = topRight = bottomLeft = bottomRight = color;
    }

    public VertexGradient(UnityEngine.Color color0, UnityEngine.Color color1, UnityEngine.Color color2, UnityEngine.Color color3) {
        topLeft = color0;
        topRight = color1;
        bottomLeft = color2;
        bottomRight = color3;
    }
}

// Stand-in for TextMeshPro's enums and VertexGradient (TMProOld).
namespace TMProOld;

[System.Flags]
public enum FontStyles {
    Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
    Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
}

public enum TextAlignmentOptions {
    TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516,
    BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
    MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100
}

public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }

[System.Flags]
public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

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

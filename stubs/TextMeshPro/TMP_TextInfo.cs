// Stand-in for TextMeshPro's TMP_TextInfo, TMP_CharacterInfo and TMP_MeshInfo (TMProOld): the laid-out letters and their vertex colours.
using UnityEngine;

namespace TMProOld;

public class TMP_TextInfo {
    public int characterCount;
    public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
}

public struct TMP_CharacterInfo {
    public bool isVisible;
    public int vertexIndex;
    public Vector3 bottomLeft, topRight;
}

// One quad (4 colours) a character, in TMP's corner order: bottom-left, top-left, top-right, bottom-right.
public struct TMP_MeshInfo {
    public Color32[] colors32;
}

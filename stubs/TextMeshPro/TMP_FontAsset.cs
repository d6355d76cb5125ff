// Stand-in for TextMeshPro's TMP_FontAsset, FaceInfo and TMP_Glyph (TMProOld): a font's face, atlas, material and glyph table.
using System.Collections.Generic;
using UnityEngine;

namespace TMProOld;

public class FaceInfo {
    public float PointSize, AtlasWidth, AtlasHeight;

    internal FaceInfo Copy() => (FaceInfo)MemberwiseClone();
}

public class TMP_Glyph {
    public int id;
    public float x, y, xAdvance;

    internal TMP_Glyph Copy() => (TMP_Glyph)MemberwiseClone();
}

public class TMP_FontAsset : UnityEngine.Object {
    public FaceInfo fontInfo = new FaceInfo();
    public Texture2D atlas;
    public Material material;
    // The glyph table; characterDictionary indexes these same glyphs by character code.
    public List<TMP_Glyph> glyphInfoList = new List<TMP_Glyph>();

    public Dictionary<int, TMP_Glyph> characterDictionary { get; private set; }

    public void ReadFontDefinition() {
        characterDictionary = new Dictionary<int, TMP_Glyph>();
        foreach (TMP_Glyph glyph in glyphInfoList) characterDictionary[glyph.id] = glyph;
    }

    // False until ReadFontDefinition has built the dictionary.
    public bool HasCharacter(char character) => characterDictionary != null && characterDictionary.ContainsKey(character);

    // A copy owns its face and glyph table; the dictionary, not serialized in Unity, starts unbuilt.
    protected internal override UnityEngine.Object CloneObject() {
        var copy = (TMP_FontAsset)base.CloneObject();
        copy.fontInfo = fontInfo?.Copy();
        copy.glyphInfoList = glyphInfoList.ConvertAll(glyph => glyph.Copy());
        copy.characterDictionary = null;
        return copy;
    }
}

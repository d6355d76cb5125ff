// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI (TMProOld): the text's string and settings; no mesh is
// built, layout is an estimate from the string and the size, and the vertex colours are kept in textInfo.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMProOld;

public abstract class TMP_Text : MaskableGraphic {
    TMP_FontAsset fontAsset;
    Material shared, own;

    public string text { get; set; } = "";
    public float fontSize { get; set; } = 36f;
    public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
    public bool enableWordWrapping { get; set; } = true;
    public TextOverflowModes OverflowMode { get; set; }
    public bool richText { get; set; } = true;
    public float characterSpacing { get; set; }
    public FontStyles fontStyle { get; set; }
    public bool enableVertexGradient { get; set; }
    public VertexGradient colorGradient { get; set; } = new VertexGradient(Color.white);
    public TMP_TextInfo textInfo { get; private set; } = new TMP_TextInfo();

    // Setting the font takes its material as the shared one, as TMP does.
    public TMP_FontAsset font {
        get => fontAsset;
        set { fontAsset = value; shared = value ? value.material : null; }
    }

    public Material fontSharedMaterial {
        get => shared;
        set => shared = value;
    }

    // The text's own copy of its shared material, made on first use (and again if the shared one changes).
    public Material fontMaterial {
        get {
            if (!own || own != shared) own = shared = new Material(shared);
            return own;
        }
    }

    // The string without rich-text tags: what the letters on screen spell.
    public string GetParsedText() => Parse(text);

    string Parse(string s) => richText ? Regex.Replace(s ?? "", "<[^>]*>", "") : s ?? "";

    public Vector2 GetPreferredValues(string text) {
        float width = 0f;
        foreach (char c in Parse(text)) width += Advance(c);
        return new Vector2(width, fontSize * 1.2f);
    }

    // Lays the parsed text out on one line: a quad per character (vertexIndex 4*i) with the
    // text's colour, times the vertex gradient when it is on.
    public void ForceMeshUpdate() {
        string shown = GetParsedText();
        var info = new TMP_TextInfo { characterCount = shown.Length, characterInfo = new TMP_CharacterInfo[shown.Length] };
        var colours = new Color32[shown.Length * 4];
        VertexGradient g = enableVertexGradient ? colorGradient : new VertexGradient(Color.white);
        float x = 0f;
        for (int i = 0; i < shown.Length; i++) {
            float advance = Advance(shown[i]);
            info.characterInfo[i] = new TMP_CharacterInfo {
                isVisible = !char.IsWhiteSpace(shown[i]), vertexIndex = 4 * i,
                bottomLeft = new Vector3(x, -0.25f * fontSize, 0f), topRight = new Vector3(x + advance, 0.75f * fontSize, 0f)
            };
            colours[4 * i] = color * g.bottomLeft;
            colours[4 * i + 1] = color * g.topLeft;
            colours[4 * i + 2] = color * g.topRight;
            colours[4 * i + 3] = color * g.bottomRight;
            x += advance;
        }
        info.meshInfo = new[] { new TMP_MeshInfo { colors32 = colours } };
        textInfo = info;
    }

    // Nothing is drawn: padding and pushed vertex data have nowhere to go (the colours stay in textInfo).
    public void UpdateMeshPadding() { }
    public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

    // The glyph's advance from the font's table when it has one, else an estimate; small caps draw
    // lower case as 80% capitals; characterSpacing is in hundredths of the size.
    float Advance(char c) {
        float size = fontSize;
        if ((fontStyle & FontStyles.SmallCaps) != 0 && char.IsLower(c)) {
            c = char.ToUpperInvariant(c);
            size *= 0.8f;
        }
        TMP_Glyph glyph = null;
        if (font && font.characterDictionary != null) font.characterDictionary.TryGetValue(c, out glyph);
        float em = glyph != null && glyph.xAdvance > 0f && font.fontInfo != null && font.fontInfo.PointSize > 0f
            ? glyph.xAdvance / font.fontInfo.PointSize
            : c == ' ' ? 0.25f : 0.55f;
        return em * size + characterSpacing * fontSize / 100f;
    }
}

public class TextMeshProUGUI : TMP_Text { }

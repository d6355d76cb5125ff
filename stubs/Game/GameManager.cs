// Stand-in for the game's GameManager: the pause flag, and the game's two text faces loaded when the game comes up.
using TMProOld;
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameManager instance;

    public bool isPaused;

    static bool facesLoaded;

    void Awake() {
        instance = this;
        DontDestroyOnLoad(gameObject);
        if (facesLoaded) return;
        facesLoaded = true;
        LoadFace("TrajanPro-Bold SDF");
        LoadFace("Perpetua SDF");
    }

    // Every letter the HUD prints plus space, in 16-pixel cells of a blank atlas (the art is missing).
    static void LoadFace(string name) {
        const string letters = " ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+.,:!?'-";
        const int size = 256, cell = 16;
        var atlas = new Texture2D(size, size, TextureFormat.Alpha8, false) { name = name + " Atlas" };
        var material = new Material(Shader.Find("TextMeshPro/Distance Field")) { name = name + " Material" };
        var font = new TMP_FontAsset { name = name, atlas = atlas, material = material };
        font.fontInfo = new FaceInfo { PointSize = cell, AtlasWidth = size, AtlasHeight = size };
        for (int i = 0; i < letters.Length; i++) {
            font.glyphInfoList.Add(new TMP_Glyph { id = letters[i], x = i % cell * cell, y = i / cell * cell, xAdvance = cell - 2 });
        }
    }
}

// Stand-in for Unity's Texture and Texture2D (UnityEngine): real pixels, row 0 at the bottom; non-readable after Apply(_, true).
using System;

namespace UnityEngine;

public enum TextureFormat { Alpha8 = 1, RGBA32 = 4 }
public enum TextureWrapMode { Clamp }
public enum FilterMode { Bilinear, Trilinear }

public class Texture : Object {
    public int width { get; internal set; }
    public int height { get; internal set; }
    /// <summary>
    /// Starts at Clamp, the only value this stub's enum has; Unity's textures start at Repeat.
    /// </summary>
    public TextureWrapMode wrapMode { get; set; }
    public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    public int anisoLevel { get; set; } = 1;
}

public sealed class Texture2D : Texture {
    // Kept even when not readable, so CopyTexture still works (the GPU copy).
    internal Color32[] pixels;

    /// <summary>
    /// mipChain is ignored and only one pixel level is kept, whereas Unity builds a mip chain when
    /// it is true.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
        format = textureFormat;
        Resize(width, height);
    }

    public TextureFormat format { get; internal set; }
    public bool isReadable { get; private set; } = true;

    internal void Resize(int w, int h) {
        width = w;
        height = h;
        pixels = new Color32[w * h];
    }

    void Readable() {
        if (!isReadable)
            throw new UnityException($"Texture '{name}' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
    }

    public void SetPixel(int x, int y, Color color) {
        Readable();
        if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
    }

    public Color32[] GetPixels32() { Readable(); return (Color32[])pixels.Clone(); }

    public void SetPixels32(Color32[] colors) {
        Readable();
        if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data available");
        Array.Copy(colors, pixels, pixels.Length);
    }

    // Alpha8 takes one byte a pixel (white with that alpha), RGBA32 four.
    public void LoadRawTextureData(byte[] data) {
        Readable();
        int bytes = format == TextureFormat.Alpha8 ? 1 : 4;
        if (data.Length < pixels.Length * bytes) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
        for (int i = 0; i < pixels.Length; i++) {
            int k = i * bytes;
            pixels[i] = bytes == 1 ? new Color32(255, 255, 255, data[k]) : new Color32(data[k], data[k + 1], data[k + 2], data[k + 3]);
        }
    }

    public void Apply() => Apply(true, false);

    public void Apply(bool updateMipmaps, bool makeNoLongerReadable) {
        Readable();
        if (makeNoLongerReadable) isReadable = false;
    }

    internal void MarkNonReadable() => isReadable = false;
}

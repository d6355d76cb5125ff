// Stand-in for Unity's ImageConversion and Graphics.CopyTexture (UnityEngine): PNG decoding through StbImageSharp.
using System;
using StbImageSharp;

namespace UnityEngine;

public static class ImageConversion {
    // The texture takes the image's size; rows are flipped so row 0 is the bottom row, as Unity stores it.
    public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable) {
        ImageResult image;
        try {
            image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
        } catch (Exception) {
            return false;
        }
        if (image == null || image.Width <= 0 || image.Height <= 0) return false;
        tex.format = TextureFormat.RGBA32;
        tex.Resize(image.Width, image.Height);
        byte[] d = image.Data;
        for (int y = 0; y < image.Height; y++)
            for (int x = 0; x < image.Width; x++) {
                int k = ((image.Height - 1 - y) * image.Width + x) * 4;
                tex.pixels[y * image.Width + x] = new Color32(d[k], d[k + 1], d[k + 2], d[k + 3]);
            }
        if (markNonReadable) tex.MarkNonReadable();
        return true;
    }
}

public static class Graphics {
    // Copies the pixel block; readability does not matter (it is a GPU copy in Unity).
    public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight,
        Texture dst, int dstElement, int dstMip, int dstX, int dstY) {
        if (src is not Texture2D from || dst is not Texture2D to) throw new ArgumentException("CopyTexture: only Texture2D is supported");
        if (srcX < 0 || srcY < 0 || dstX < 0 || dstY < 0 || srcX + srcWidth > from.width || srcY + srcHeight > from.height
            || dstX + srcWidth > to.width || dstY + srcHeight > to.height)
            throw new ArgumentException("Graphics.CopyTexture called with region out of bounds");
        for (int y = 0; y < srcHeight; y++)
            Array.Copy(from.pixels, (srcY + y) * from.width + srcX, to.pixels, (dstY + y) * to.width + dstX, srcWidth);
    }
}

/*
 * Builds the panel's sprites from textures painted pixel by pixel and exposes them through lazily
 * filled static properties, together with a small colour palette. Each Make method fills a texture
 * from NewTexture, uploads it with Apply, and wraps it in a sprite. The frame sprite is
 * nine-sliced, and the others cover their whole texture through Whole. Alpha falloffs come either
 * from Smooth, a smoothstep, or from a signed distance clamped to give a soft edge one pixel wide.
 */
using UnityEngine;

namespace Stylemeter.Game.Menu
{
    /// <summary>
    /// Textures drawn in code, so that the panel needs no files in the game's bundles.
    /// </summary>
    internal static class PanelArt
    {
        public static readonly Color Gold = new Color(0.847f, 0.706f, 0.416f);
        public static readonly Color Ink = new Color(0.930f, 0.900f, 0.840f);
        public static readonly Color Dim = new Color(0.560f, 0.530f, 0.490f);
        public static readonly Color Off = new Color(0.660f, 0.330f, 0.300f);

        private const int FrameSize = 64;
        private const int FrameBorder = 20;

        private static Sprite frame;
        private static Sprite glow;
        private static Sprite rule;
        private static Sprite arrow;
        private static Sprite diamond;

        /// <summary>
        /// Each property builds its sprite on first use and caches it; Unity's object test also
        /// rebuilds it if the cached sprite was destroyed.
        /// </summary>
        public static Sprite Frame => frame ? frame : (frame = MakeFrame());
        public static Sprite Glow => glow ? glow : (glow = MakeGlow(256, 32));
        public static Sprite Rule => rule ? rule : (rule = MakeRule(512, 4));
        public static Sprite Arrow => arrow ? arrow : (arrow = MakeArrow(32));
        public static Sprite Diamond => diamond ? diamond : (diamond = MakeDiamond(16));

        private static Sprite MakeFrame()
        {
            Texture2D texture = NewTexture(FrameSize, FrameSize);
            Color fill = new Color(0.035f, 0.030f, 0.035f, 0.90f);
            Color line = new Color(Gold.r, Gold.g, Gold.b, 0.85f);
            Color inner = new Color(Gold.r, Gold.g, Gold.b, 0.30f);
            for (int y = 0; y < FrameSize; y++)
                for (int x = 0; x < FrameSize; x++)
                {
                    // edge is the pixel's distance to the nearest side, 0 on the outermost ring.
                    int edge = Mathf.Min(Mathf.Min(x, y), Mathf.Min(FrameSize - 1 - x, FrameSize - 1 - y));
                    // Rings 0 to 2 are transparent, 3 and 4 draw the gold line, ring 9 draws a
                    // faint inner line over the fill, and everything further inward is fill.
                    Color pixel = edge < 3 ? Color.clear
                                : edge < 5 ? line
                                : edge == 9 ? Blend(fill, inner)
                                : fill;
                    texture.SetPixel(x, y, pixel);
                }
            texture.Apply();
            // The 20-pixel border covers every ring up to 9, so when the sprite is drawn sliced
            // the corners and lines keep their size and only the plain fill stretches.
            Vector4 border = new Vector4(FrameBorder, FrameBorder, FrameBorder, FrameBorder);
            return Sprite.Create(texture, new Rect(0, 0, FrameSize, FrameSize), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, border);
        }

        private static Sprite MakeGlow(int width, int height)
        {
            Texture2D texture = NewTexture(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // u and v run from 1 at either edge to near 0 in the middle, so the glow is
                    // symmetric on both axes.
                    float u = Mathf.Abs(x / (width - 1f) * 2f - 1f);
                    float v = Mathf.Abs(y / (height - 1f) * 2f - 1f);
                    // Opacity is full while u is under 0.35 and v is under 0.20, then eases to
                    // zero at the edges; at u = 0.675, Smooth gives 0.5, so the alpha is halved.
                    float alpha = (1f - Smooth(0.35f, 1f, u)) * (1f - Smooth(0.20f, 1f, v));
                    texture.SetPixel(x, y, new Color(1f, 1f, 1f, alpha));
                }
            texture.Apply();
            return Whole(texture);
        }

        private static Sprite MakeRule(int width, int height)
        {
            Texture2D texture = NewTexture(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    float u = Mathf.Abs(x / (width - 1f) * 2f - 1f);
                    // Only the two middle rows are drawn; with height 4 these are rows 1 and 2,
                    // and the outer rows stay transparent.
                    bool body = y == height / 2 || y == height / 2 - 1;
                    texture.SetPixel(x, y, new Color(1f, 1f, 1f, body ? 1f - Smooth(0.50f, 1f, u) : 0f));
                }
            texture.Apply();
            return Whole(texture);
        }

        private static Sprite MakeArrow(int size)
        {
            Texture2D texture = NewTexture(size, size);
            float mid = (size - 1) / 2f;
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    // The first term is the distance inside two slanted edges that meet at x =
                    // size - 6, and the second is the distance to the right of x = 6; taking the
                    // minimum gives a triangle pointing right. With size 32 its base at x = 6
                    // spans y = 4.5 to 26.5 and its tip is at x = 26.
                    float distance = Mathf.Min((size - 6f - x) * 0.55f - Mathf.Abs(y - mid), x - 6f);
                    // Adding 0.5 and clamping makes pixels fully opaque half a pixel inside the
                    // edge and fully clear half a pixel outside it, which antialiases the edge.
                    texture.SetPixel(x, y, new Color(1f, 1f, 1f, Mathf.Clamp01(distance + 0.5f)));
                }
            texture.Apply();
            return Whole(texture);
        }

        private static Sprite MakeDiamond(int size)
        {
            Texture2D texture = NewTexture(size, size);
            float mid = (size - 1) / 2f;
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    // The distance uses the sum of the horizontal and vertical offsets, so equal
                    // values form a diamond; for size 16, mid is 7.5 and the shape reaches almost
                    // to the middle of each side.
                    float distance = mid - (Mathf.Abs(x - mid) + Mathf.Abs(y - mid));
                    texture.SetPixel(x, y, new Color(1f, 1f, 1f, Mathf.Clamp01(distance + 0.5f)));
                }
            texture.Apply();
            return Whole(texture);
        }

        private static Texture2D NewTexture(int width, int height)
        {
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.filterMode = FilterMode.Bilinear;
            // Clamp stops bilinear filtering from blending opposite edges into each other.
            texture.wrapMode = TextureWrapMode.Clamp;
            // HideAndDontSave keeps the texture out of the hierarchy, unsaved, and not freed by
            // unused-asset unloading, so the cached sprites stay valid across scene changes.
            texture.hideFlags = HideFlags.HideAndDontSave;
            return texture;
        }

        private static Sprite Whole(Texture2D texture) =>
            Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);

        /// <summary>
        /// Moves under's colour toward over's by over's alpha while keeping under's alpha; the
        /// frame fill at 0.90 alpha and the inner gold at 0.30 give 70 percent fill colour, 30
        /// percent gold, and alpha 0.90.
        /// </summary>
        private static Color Blend(Color under, Color over) =>
            Color.Lerp(under, new Color(over.r, over.g, over.b, under.a), over.a);

        private static float Smooth(float from, float to, float value)
        {
            // Maps value onto 0 to 1 between from and to, then applies 3t² - 2t³ so the ease has
            // flat ends.
            float t = Mathf.Clamp01((value - from) / (to - from));
            return t * t * (3f - 2f * t);
        }
    }
}

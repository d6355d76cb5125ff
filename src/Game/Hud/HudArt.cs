using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Stylemeter.Game.Hud
{
    // The art of the HUD: two drawn pictures, shipped as embedded resources
    // and loaded at first use, and everything else drawn here in code.  The
    // glow is a blur of the same shape, tinted, so it always sits behind the
    // ink it belongs to.
    internal static class HudArt
    {
        // The glow texture is the art shrunk by GlowDown, padded by GlowPad on
        // each side and blurred with GlowRadius.  GlowMargin is how much of the
        // art that padding is, as a fraction each way.
        private const int GlowDown = 4;
        private const int GlowPad = 12;
        private const int GlowRadius = 3;

        public static Sprite Needle { get; private set; }
        public static Sprite Rapier { get; private set; }
        public static Sprite NeedleGlow { get; private set; }
        public static Sprite RapierGlow { get; private set; }
        public static Sprite NeedleBloody { get; private set; }
        public static Sprite BloodGlow { get; private set; }
        public static Sprite Rays { get; private set; }
        public static Sprite Aura { get; private set; }
        public static Sprite Halo { get; private set; }
        public static Sprite BloodSplash { get; private set; }
        public static Sprite BloodDrop { get; private set; }
        public static Sprite BloodRun { get; private set; }
        public static Sprite Stroke { get; private set; }

        public static Vector2 GlowMargin { get; private set; }
        public static bool Loaded { get; private set; }

        public static void Load()
        {
            // Loaded is set before any work, so a call that fails partway, or finds a picture
            // missing, is not retried, and the sprites it could not make stay null.
            if (Loaded)
            {
                return;
            }
            Loaded = true;

            // The out texture is null when a picture could not be loaded, and the glows and the
            // bloody needle are only made from one that loaded.
            Needle = Load("needle_drawn.png", out var needle);
            Rapier = Load("rapier_drawn.png", out var rapier);

            if (needle)
            {
                NeedleGlow = Glow(needle, new Color32(0xff, 0xe8, 0xbe, 0xff), 1.9f);
                var bloody = Bloody(needle);
                NeedleBloody = Sprite.Create(bloody,
                    new Rect(0f, 0f, bloody.width, bloody.height), new Vector2(0.5f, 0.5f), PixelsPerUnit);
                // This glow is blurred from the bloody needle with its drops, so it also lights
                // the drops below the blade.
                BloodGlow = Glow(bloody, new Color32(0xd6, 0x22, 0x34, 0xff), 1.7f);
            }
            Rays = MakeRays(256, 12);
            if (rapier)
            {
                // Every Glow call overwrites GlowMargin, so it ends up holding the margin of the
                // last glow made here: the rapier's when it loaded, otherwise the bloody needle's.
                RapierGlow = Glow(rapier, new Color32(0xff, 0xc4, 0x6e, 0xff), 2.4f);
            }
            // At 256 by 64 the pool has a flat middle; at 128 by 128 there is none, so the halo is
            // round.
            Aura = MakeAura(256, 64);
            Halo = MakeAura(128, 128);

            // The blood is drawn here, not loaded.  A splash is 128px so it can
            // look torn instead of round; a drop is tall and thin so it can
            // run; a run is sliced so it can be stretched without losing its
            // ends.
            BloodSplash = Shape("Stylemeter splash", 128, 128, (x, y) => SplashAt(x / 128f, y / 128f));
            BloodDrop = Shape("Stylemeter drop", 32, 48, DropAt);
            // The border is left, bottom, right, top. The round end is gone by row 10 and the
            // swell starts at row 54, so stretching only repeats the plain thread between them.
            BloodRun = Sliced(Shape("Stylemeter run", 16, 64, RunAt), new Vector4(0f, 12f, 0f, 10f));
            Stroke = Shape("Stylemeter stroke", 256, 32, StrokeAt);
        }

        // A white sprite whose alpha follows opacityAt, sampled at the centre
        // of each pixel.
        private static Sprite Shape(string name, int w, int h, Func<float, float, float> opacityAt)
        {
            var pixels = new Color32[w * h];
            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++)
                {
                    // Sampling at +0.5 puts each sample at a pixel's centre, so the shapes below
                    // work in pixels. Row 0 is the bottom row in Unity's pixel order.
                    var a = Mathf.Clamp01(opacityAt(x + 0.5f, y + 0.5f));
                    // White with the shape in the alpha, so the sprite tints
                    // to whatever colour it is drawn in.
                    pixels[y * w + x] = new Color32(0xff, 0xff, 0xff, (byte)(a * 255f));
                }
            }
            var texture = new Texture2D(w, h, TextureFormat.RGBA32, false) { name = name };
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            texture.SetPixels32(pixels);
            // Apply(false, true) drops the CPU copy, so these textures cannot be read back with
            // GetPixels32 afterwards.
            texture.Apply(false, true);
            return Sprite.Create(texture, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), PixelsPerUnit);
        }

        // A sliced sprite is only a sprite with a border; the uGUI image does the slicing.
        private static Sprite Sliced(Sprite sprite, Vector4 border)
        {
            return Sprite.Create(sprite.texture, sprite.rect, new Vector2(0.5f, 0.5f), PixelsPerUnit,
                                 0u, SpriteMeshType.FullRect, border);
        }

        // A burst of blood seen from above: a centre pool with a ragged edge,
        // wedges thrown out from it, and a slug at the end of each.  The random
        // numbers are a hash, so the same burst comes out the same way every time.
        private static float SplashAt(float u, float v)
        {
            var x = u * 2f - 1f;
            var y = v * 2f - 1f;
            var r = Mathf.Sqrt(x * x + y * y);
            // At the exact centre r is 0, and the fallback direction avoids dividing by it.
            var dx = r > 0f ? x / r : 1f;
            var dy = r > 0f ? y / r : 0f;
            // The pool's edge wanders between 0.36 and 0.51. At 64 pixels per unit here, the
            // factor 40 softens it over about 1.6 pixels.
            var edge = 0.36f + 0.10f * Noise(dx * 2.2f + 5f, dy * 2.2f + 5f) + 0.05f * Noise(dx * 6f + 9f, dy * 6f + 9f);
            var opacity = Mathf.Clamp01((edge - r) * 40f);
            var angle = Mathf.Atan2(y, x);
            for (var i = 0; i < 11; i++)
            {
                var direction = Hash(i, 17) * Mathf.PI * 2f;
                // Wedges reach 0.55 to 0.83. With the 0.06 gap and a slug of at most 0.06, the
                // farthest paint is 0.95 from the centre, so a slug along an axis still fits.
                var length = 0.55f + 0.28f * Hash(i, 29);
                var along = r * Mathf.Cos(angle - direction);
                var across = Mathf.Abs(r * Mathf.Sin(angle - direction));
                // Only the part of a wedge in front of the centre and short of its length counts,
                // and it tapers to nothing at the tip.
                if (along > 0f && along < length)
                {
                    var thickness = (0.06f + 0.04f * Hash(i, 41)) * (1f - along / length);
                    opacity = Mathf.Max(opacity, Mathf.Clamp01((thickness - across) * 60f));
                }
                var cx = Mathf.Cos(direction) * (length + 0.06f);
                var cy = Mathf.Sin(direction) * (length + 0.06f);
                var dst = Mathf.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));
                var size = 0.03f + 0.03f * Hash(i, 53);
                opacity = Mathf.Max(opacity, Mathf.Clamp01((size - dst) * 60f));
            }
            return opacity;
        }

        // One drop: a round head with a tail that tapers off over thirty pixels.
        private static float DropAt(float x, float y)
        {
            var across = x - 16f;
            // The head is centred at (16, 15) with radius 11, and the +0.5 centres a one-pixel
            // soft edge on that radius. With row 0 at the bottom, the tail rises above the head.
            var head = Mathf.Clamp01(11f - Mathf.Sqrt(across * across + (y - 15f) * (y - 15f)) + 0.5f);
            if (y > 15f)
            {
                // The tail is 11 wide at the head's centre and narrows to zero 30 rows up, at row
                // 45, inside the 48 rows.
                var width = 11f * Mathf.Pow(Mathf.Clamp01(1f - (y - 15f) / 30f), 1.5f);
                head = Mathf.Max(head, Mathf.Clamp01(width - Mathf.Abs(across) + 0.5f));
            }
            return head;
        }

        // A run: a small round end, then a thread that widens slowly along
        // its length and swells near the far end.
        private static float RunAt(float x, float y)
        {
            var across = Mathf.Abs(x - 8f);
            // The swell is zero below row 54 and grows to about 3 at the top row, so the thread is
            // about 5.5 wide there, within the 8 pixels either side.
            var swell = 3.3f * Square(Mathf.Clamp01(1f - (64f - y) / 10f));
            var width = 2.2f + 0.3f * (y - 6f) / 58f + swell;
            var thread = y > 6f ? Mathf.Clamp01(width - across + 0.5f) : 0f;
            var pear = Mathf.Clamp01(3.6f - Mathf.Sqrt(across * across + (y - 6f) * (y - 6f)) + 0.5f);
            return Mathf.Max(thread, pear);
        }

        // A stroke: a fine line with a wider, fainter one around it, fading
        // to nothing at both ends.
        private static float StrokeAt(float x, float y)
        {
            // An exponent below 1 widens the sine, so the line keeps its strength longer before
            // fading at the ends.
            var along = Mathf.Pow(Mathf.Sin(Mathf.PI * x / 256f), 0.7f);
            var d = Mathf.Abs(y - 16f);
            var fine = Mathf.Exp(-Square(d / 2.2f));
            var fat = 0.45f * Mathf.Exp(-Square(d / 7f));
            // The peak is 1.45 on the centre line, and Shape clamps it to 1.
            return (fine + fat) * along;
        }

        private static float Square(float x)
        {
            return x * x;
        }

        // The needle with blood on it: the brighter parts are recoloured
        // toward red, more of it toward the point, with a little spatter;
        // then three drops run off it.
        private static Texture2D Bloody(Texture2D needle)
        {
            var w = needle.width;
            var h = needle.height;
            var pixels = needle.GetPixels32();
            var result = new Color32[pixels.Length];
            var dark = new Color(0.30f, 0.02f, 0.06f);
            var body = new Color(0.80f, 0.09f, 0.17f);
            var bright = new Color(0.98f, 0.58f, 0.60f);
            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++)
                {
                    var i = y * w + x;
                    var p = pixels[i];
                    result[i] = p;
                    if (p.a == 0)
                    {
                        continue;
                    }
                    Color original = p;
                    // These are the usual luma weights. Pixels under 0.2, the dark ink, keep their
                    // colour.
                    var luma = original.r * 0.3f + original.g * 0.59f + original.b * 0.11f;
                    if (luma < 0.2f)
                    {
                        continue;
                    }
                    // The blood thickens along the needle, with a ragged edge
                    // from the noise so it is not a ruled line.
                    var wiggle = Noise(x / 37f, y / 9f) - 0.5f;
                    // The weight rises between a quarter and 85% of the width, so the blood is
                    // heavier toward the right.
                    var along = Mathf.Clamp01(Mathf.SmoothStep(0.25f, 0.85f, x / (float)w) * 1.1f + wiggle * 0.8f);
                    // Spatter: a few flecks of red where the noise peaks.
                    var fleck = Mathf.SmoothStep(0.66f, 0.76f, Noise(x / 14f, y / 7f + 40f)) * 0.9f;

                    var wanted = Mathf.Max(along, fleck);
                    // Mid tones run from dark to body. The brightest tenth goes at most halfway
                    // from body to bright, so highlights stay red.
                    var cut = luma > 0.9f
                        ? Color.Lerp(body, bright, (luma - 0.9f) / 0.1f * 0.5f)
                        : Color.Lerp(dark, body, luma / 0.9f);
                    var mixed = Color.Lerp(original, cut, wanted);
                    // The alpha is kept, so before the drops the outline matches the needle.
                    result[i] = new Color32((byte)(mixed.r * 255f), (byte)(mixed.g * 255f), (byte)(mixed.b * 255f), p.a);
                }
            }

            // Three drops at fixed places along the needle.
            Drop(result, w, h, (int)(0.57f * w), 30, dark, body, bright);
            Drop(result, w, h, (int)(0.71f * w), 44, dark, body, bright);
            Drop(result, w, h, (int)(0.86f * w), 36, dark, body, bright);
            var blood = new Texture2D(w, h, TextureFormat.RGBA32, true) { name = "Stylemeter needle, bloody" };
            blood.wrapMode = TextureWrapMode.Clamp;
            blood.filterMode = FilterMode.Trilinear;
            blood.anisoLevel = 2;
            blood.SetPixels32(result);
            // Apply(true, false) builds mipmaps and keeps the pixels readable, which Glow needs
            // for BloodGlow.
            blood.Apply(true, false);
            return blood;
        }

        // A drop hanging below the needle at column x.  The needle's lower
        // edge is found by scanning down from the middle row through the
        // first opaque run; below it the drop is a thread that widens into a
        // round head, with a black rim and a pink catch of light.
        private static void Drop(Color32[] px, int w, int h, int x, int length, Color maroon, Color crimson, Color pink)
        {
            var tip = -1;
            // Falling y goes down the picture. tip ends at the lowest row of the first opaque run
            // at or under the middle row, and a column with nothing there gets no drop.
            for (var y = h / 2; y >= 0; y--)
            {
                if (px[y * w + x].a > 0)
                {
                    tip = y;
                }
                else if (tip >= 0)
                {
                    break;
                }
            }
            if (tip < 0)
            {
                return;
            }
            // headRow is the row of the head's centre. With radius 11, the head's bottom lands
            // length rows below tip.
            var headRow = tip - length + 11f;
            // The extra rows leave room for the head's soft edge. Max keeps the loop inside the
            // texture, so a drop longer than the space below is cut off.
            for (var row = Mathf.Max(0, tip - length - 4); row < tip; row++)
            {
                // The thread widens toward the head.
                var off = Mathf.Clamp01((tip - row) / Mathf.Max(1f, tip - headRow));
                var width = Mathf.Lerp(3.0f, 9.35f, off * off);
                // Sixteen columns either side cover the head's radius of 11 plus its soft edge.
                for (var dx = -16; dx <= 16; dx++)
                {
                    var xx = x + dx;
                    if (xx < 0 || xx >= w)
                    {
                        continue;
                    }
                    // d is a signed distance, negative inside. Between the head's centre and the
                    // tip the thread counts too; below the centre only the head does.
                    var beside = row >= headRow ? Mathf.Abs(dx) - width : 99f;
                    var fromHead = Mathf.Sqrt(dx * dx + (row - headRow) * (row - headRow)) - 11f;
                    var d = Mathf.Min(beside, fromHead);
                    if (d >= 1f)
                    {
                        continue;
                    }
                    // The outermost pixel fades from full to nothing, and anything inside is fully
                    // covered.
                    var reach = Mathf.Clamp01(1f - d);
                    var depth = Mathf.Clamp01((tip - row) / (float)length);
                    var top = Color.Lerp(maroon, crimson, 0.35f + 0.65f * depth);
                    // A catch of light up and left of the head.
                    var fromCatch = Mathf.Sqrt((dx + 4f) * (dx + 4f) + (row - headRow - 3f) * (row - headRow - 3f));
                    if (fromCatch < 3f)
                    {
                        top = Color.Lerp(top, pink, (1f - fromCatch / 3f) * 0.8f);
                    }
                    // The rim: black within 3.5 pixels of the edge.
                    var ring = d > -3.5f;
                    var colour = ring ? Color.black : top;
                    // Laid over whatever is already there.
                    Color from = px[row * w + xx];
                    // This is "over" with straight alpha. Colours are weighted by alpha and
                    // divided back by the result, so a drop on a clear pixel keeps its own colour.
                    var a = reach + from.a * (1f - reach);
                    Color over = a > 0f ? (colour * reach + from * from.a * (1f - reach)) / a : colour;
                    px[row * w + xx] = new Color32(
                        (byte)(over.r * 255f), (byte)(over.g * 255f), (byte)(over.b * 255f), (byte)(a * 255f));
                }
            }
        }

        // Value noise, smoothed between the cells.
        private static float Noise(float x, float y)
        {
            var xi = Mathf.FloorToInt(x);
            var yi = Mathf.FloorToInt(y);
            var xf = x - xi;
            var yf = y - yi;
            // The smoothstep weights have zero slope at each corner, so the noise shows no creases
            // on the grid lines.
            var sx = xf * xf * (3f - 2f * xf);
            var sy = yf * yf * (3f - 2f * yf);
            return Mathf.Lerp(Mathf.Lerp(Hash(xi, yi), Hash(xi + 1, yi), sx),
                              Mathf.Lerp(Hash(xi, yi + 1), Hash(xi + 1, yi + 1), sx), sy);
        }

        private static float Hash(int x, int y)
        {
            // Overflow wraps, since C# is unchecked by default. Only 16 bits are kept, so the
            // result runs 0 to 1 in steps of 1/65535, the same pair always giving the same value.
            var h = x * 374761393 + y * 668265263;
            h = (h ^ (h >> 13)) * 1274126177;
            return ((h ^ (h >> 16)) & 0xffff) / 65535f;
        }

        // Where the light comes from: spokes of it, with their reach varying
        // around the circle.  White with the shape in the alpha, so the sprite
        // can be tinted to any colour.
        private static Sprite MakeRays(int size, int count)
        {
            var pixels = new Color32[size * size];
            var centre = size / 2f;
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var dx = (x + 0.5f - centre) / centre;
                    var dy = (y + 0.5f - centre) / centre;
                    var distance = Mathf.Sqrt(dx * dx + dy * dy);
                    var angle = Mathf.Atan2(dy, dx);
                    // This gives count spokes around the circle, and the sixth power narrows each
                    // to a thin beam.
                    var rays = Mathf.Pow(0.5f + 0.5f * Mathf.Cos(angle * count), 6f);
                    // At half the frequency, neighbouring spokes alternate between a reach of 1.0
                    // and 0.5.
                    var streamer = 0.75f + 0.25f * Mathf.Cos(angle * count * 0.5f);
                    var reach = Mathf.Pow(Mathf.Clamp01(1f - distance / streamer), 1.5f);
                    // Clear within 0.08 of the centre and full by 0.33, so the rays leave an empty
                    // middle.
                    var from = Mathf.Clamp01((distance - 0.08f) / 0.25f);
                    // The last factor fades to zero over the outer sixth, so nothing is cut at the
                    // texture edge.
                    var a = Mathf.Clamp01(rays * reach * from) * Mathf.Clamp01((1f - distance) * 6f);
                    pixels[y * size + x] = new Color32(0xff, 0xff, 0xff, (byte)(a * 255f));
                }
            }
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false) { name = "Stylemeter rays" };
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            texture.SetPixels32(pixels);
            texture.Apply(false, true);
            return Sprite.Create(texture, new Rect(0f, 0f, size, size), new Vector2(0.5f, 0.5f), PixelsPerUnit);
        }

        // A soft pool.  Same white-and-alpha trick as the rays: flat along
        // the middle, fading out over half the height in every direction.
        private static Sprite MakeAura(int w, int h)
        {
            var pixels = new Color32[w * h];
            var reach = h / 2f;                // A full half-height.
            var inset = w / 2f - reach;        // It stops fading short of the ends.
            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++)
                {
                    // For the 256 by 64 aura, reach is 32 and inset 96, so it fades over 32 pixels
                    // from a 192-pixel centre segment. For the 128-square halo the inset is 0, a
                    // plain disc.
                    var across = Mathf.Max(Mathf.Abs(x + 0.5f - w / 2f) - inset, 0f);
                    var away = y + 0.5f - h / 2f;
                    var fade = Mathf.Clamp01(1f - Mathf.Sqrt(across * across + away * away) / reach);
                    // Smoothstep gives the fade no hard shoulder where it begins.
                    fade = fade * fade * (3f - 2f * fade);
                    pixels[y * w + x] = new Color32(0xff, 0xff, 0xff, (byte)(fade * 255f));
                }
            }
            var texture = new Texture2D(w, h, TextureFormat.RGBA32, false) { name = "Stylemeter aura" };
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            texture.SetPixels32(pixels);
            texture.Apply(false, true);
            return Sprite.Create(texture, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), PixelsPerUnit);
        }

        // Every sprite here is made at 100 pixels to the unit.
        private const float PixelsPerUnit = 100f;

        private static Sprite Load(string name, out Texture2D texture)
        {
            texture = null;
            var assembly = Assembly.GetExecutingAssembly();
            // Manifest resource names are case-sensitive, so this prefix and name must match how
            // the images are embedded, or the stream is null.
            using (var stream = assembly.GetManifestResourceStream("Stylemeter.Art." + name))
            {
                if (stream == null)
                {
                    Plugin.Log.LogWarning("Stylemeter: art " + name + " is missing from the plugin");
                    return null;
                }
                var data = new byte[stream.Length];
                var read = 0;
                // Read may return fewer bytes than asked, so it repeats until the buffer is full
                // or the stream ends.
                while (read < data.Length)
                {
                    var n = stream.Read(data, read, data.Length - read);
                    if (n <= 0)
                    {
                        break;
                    }
                    read += n;
                }
                // LoadImage resizes the texture to the image, so the starting size does not
                // matter.
                var source = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                if (!ImageConversion.LoadImage(source, data, false))
                {
                    Plugin.Log.LogWarning("Stylemeter: art " + name + " could not be read");
                    return null;
                }
                // Copied into a mipmapped texture so it stays clean when drawn small.
                texture = new Texture2D(source.width, source.height, TextureFormat.RGBA32, true)
                {
                    name = "Stylemeter " + name,
                    wrapMode = TextureWrapMode.Clamp,
                    filterMode = FilterMode.Trilinear,
                    anisoLevel = 2,
                };
                texture.SetPixels32(source.GetPixels32());
                // The false keeps the pixels readable, which Glow and Bloody need.
                texture.Apply(true, false);
                UnityEngine.Object.Destroy(source);
                return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), PixelsPerUnit);
            }
        }

        // The art's coverage, shrunk by four, padded so the blur has room to
        // fade out, blurred three times each way and tinted.
        private static Sprite Glow(Texture2D art, Color32 tint, float strength)
        {
            var src = art.GetPixels32();
            // Integer division drops up to three columns at the right and rows at the top.
            var outW = art.width / GlowDown;
            var outH = art.height / GlowDown;
            var gw = outW + GlowPad * 2;
            var gh = outH + GlowPad * 2;
            var coverage = new float[gw * gh];
            for (var y = 0; y < outH; y++)
            {
                for (var x = 0; x < outW; x++)
                {
                    // Averaged, not sampled: taking one corner of each block
                    // would lose thin lines when we shrink it.
                    var a = 0;
                    for (var dy = 0; dy < GlowDown; dy++)
                    {
                        var rowIn = (y * GlowDown + dy) * art.width;
                        for (var dx = 0; dx < GlowDown; dx++)
                        {
                            a += src[rowIn + x * GlowDown + dx].a;
                        }
                    }
                    // This is the mean alpha of the 4 by 4 block, from 0 to 1, written inside the
                    // padding border, which stays zero until blurred.
                    coverage[(y + GlowPad) * gw + x + GlowPad] = a / (GlowDown * GlowDown * 255f);
                }
            }

            var tmp = new float[gw * gh];
            // Three box passes each way come close to a Gaussian. Each radius-3 pass spreads 3
            // pixels, 9 in all, inside the 12-pixel pad.
            for (var pass = 0; pass < 3; pass++)
            {
                BoxBlur(coverage, tmp, gw, gh, GlowRadius, 1, gw);
                // Swapping length and lines, with step gw and stride 1, runs the same blur down
                // the columns and back into coverage.
                BoxBlur(tmp, coverage, gh, gw, GlowRadius, gw, 1);
            }

            var glow = new Color32[gw * gh];
            for (var i = 0; i < glow.Length; i++)
            {
                // A strength above 1 lifts the faint edge, and the clamp caps the core at full
                // alpha.
                var a = Mathf.Clamp01(coverage[i] * strength);
                glow[i] = new Color32(tint.r, tint.g, tint.b, (byte)(a * 255f));
            }

            var texture = new Texture2D(gw, gh, TextureFormat.RGBA32, false) { name = art.name + " glow" };
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            texture.SetPixels32(glow);
            texture.Apply(false, true);
            // For art 512 wide, 12 × 4 / 512 = 0.09375 of its width on each side.
            GlowMargin = new Vector2(1f * GlowPad * GlowDown / art.width, 1f * GlowPad * GlowDown / art.height);
            // The glow has a quarter of the art's pixels each way at the same pixels per unit, so
            // it must be drawn four times larger to line up.
            return Sprite.Create(texture, new Rect(0f, 0f, gw, gh), new Vector2(0.5f, 0.5f), PixelsPerUnit);
        }

        private static void BoxBlur(float[] from, float[] to, int length, int lines, int radius, int step, int stride)
        {
            // Edge values repeat past the ends, and the sum is divided by the full window, so it
            // stays an average.
            var window = radius * 2 + 1;
            for (var line = 0; line < lines; line++)
            {
                var at = line * stride;
                var sum = 0f;
                for (var i = -radius; i <= radius; i++)
                {
                    // Each line is summed once and then slid, one sample in and one out, so the
                    // cost does not grow with the radius. from and to must be different arrays.
                    sum += from[at + Mathf.Clamp(i, 0, length - 1) * step];
                }
                for (var i = 0; i < length; i++)
                {
                    to[at + i * step] = sum / window;
                    sum += from[at + Mathf.Min(i + radius + 1, length - 1) * step];
                    sum -= from[at + Mathf.Max(i - radius, 0) * step];
                }
            }
        }
    }
}

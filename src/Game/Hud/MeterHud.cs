/*
 * Draws the style meter as a screen-space overlay. Tick is called with the engine each frame and
 * decides whether the meter should show. It builds the canvas when there is none and usable fonts
 * have been found, fades the whole group in or out, and calls Refresh while anything is visible.
 * Refresh handles a rank change once: it queues leave and enter effects around SetRank, which lays
 * out the word and the needle art. After that it eases the needle fill, runs the pulses, ticks the
 * queued Moment effects and rewrites the meta and feed text. All of this shares static fields, so
 * Build must have run before any per-frame method touches the UI references.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TMProOld;
using Stylemeter.Core;

namespace Stylemeter.Game.Hud
{
    // The rank, drawn on its own overlay canvas.
    //
    //   - The rank word, with the tier letters larger than the rest of the name.
    //   - A needle says how full the rank is, with a glow that creeps along it.
    //   - The meta line and the recent-actions feed beneath the needle are text.
    internal static class MeterHud
    {
        /// <summary>
        /// Layout values in canvas units of a height-matched 1280×720 reference. The y values are
        /// offsets down from the block's top-right corner, and the Size values are font point
        /// sizes.
        /// </summary>
        private const float BarWidth = 360f;
        private const float WordSize = 40f;
        private const float InitialSize = 54f;
        private const float TopSize = 52f;
        private const float WordY = -42f;
        private const float NeedleTop = -46f;
        private const float MetaY = -102f;
        private const float FeedTop = -130f;
        private const float FeedStep = 24f;
        private const float FeedSize = 19f;
        private const float MetaSize = 16f;
        private const int FeedRows = 6;
        /// <summary>
        /// These are fractions of BarWidth used by SetFill. Any fill above zero lights at least
        /// LitStart, and a full meter lights LitStart + LitSpan = 0.99 of the bar. At the top rank
        /// at least HiltEnd is lit. For example, a fill of 0.5 gives a span of 0.1 + 0.5 × 0.89 =
        /// 0.545, which is about 196 of the 360 units.
        /// </summary>
        private const float LitStart = 0.1f;
        private const float LitSpan = 0.89f;
        private const float HiltEnd = 0.27f;

        // Everything the rank line prints, and so everything that must already be in the atlas.
        private const string Needed = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+.,:!?'-";
        /// <summary>
        /// One factor per feed row, indexed by row number, so it needs FeedRows entries. Rows
        /// further down are drawn dimmer.
        /// </summary>
        private static readonly float[] FeedOpacity = { 1f, 0.95f, 0.88f, 0.8f, 0.72f, 0.64f };
        private static readonly Color Cream = Hex(0xF3E9D6);
        /// <summary>
        /// Tint for the needle base, which shows where the masked lit copy does not reach.
        /// </summary>
        private static readonly Color Unlit = new Color(0.42f, 0.4f, 0.46f, 0.92f);
        /// <summary>
        /// Underlay settings packed as (softness, dilate, y offset), which is the order Underlay
        /// reads them in.
        /// </summary>
        private static Vector3 initialGlow = new Vector3(0.55f, 0.25f, 0f);
        private static Vector3 silksongRim = new Vector3(0.35f, 0.15f, 0f);
        private static Vector3 textShadow = new Vector3(0.25f, 0.2f, -0.4f);

        /// <summary>
        /// Fractions of the atlas width and height that WithBorder adds as empty margin on each
        /// side.
        /// </summary>
        private static float borderX = 0.15f;
        private static float borderY = 1f;

        /// <summary>
        /// Null until Build runs. Tick builds the overlay whenever this is missing.
        /// </summary>
        private static GameObject root;
        private static CanvasGroup group;
        private static RectTransform block;
        private static RectTransform word;
        private static CanvasGroup wordGroup;
        /// <summary>
        /// RectMask2D holders whose widths SetFill changes to reveal the lit needle and its glow.
        /// </summary>
        private static RectTransform litMask;
        private static RectTransform glowMask;
        private static RectTransform needle;
        private static RectTransform raysHolder;
        /// <summary>
        /// backdrop is the large faint tier letters, prefix the tier letters of the word, rest the
        /// remainder of the rank name, and meta the height and thread line.
        /// </summary>
        private static TextMeshProUGUI backdrop, prefix, rest, meta;
        private static readonly TextMeshProUGUI[] Feed = new TextMeshProUGUI[FeedRows];
        private static Image unlit, lit, glow, aura, rays;
        /// <summary>
        /// The faces Build uses. FindFonts sets them either to the matched pair or, after its
        /// timeout, to whatever it found.
        /// </summary>
        private static TMP_FontAsset titleFont, textFont;
        // The game's own faces, and the copies in use, the title's atlas bordered.
        private static TMP_FontAsset gameTitle, gameText;
        private static TMP_FontAsset copyTitle, copyText;
        /// <summary>
        /// Unscaled time before which FindFonts will not scan again. This limits the scan over
        /// every loaded font asset to once every two seconds.
        /// </summary>
        private static float nextFontSearch;
        // Fixed when the overlay is built, from the sprite's proportions.
        private static float barHeight;
        /// <summary>
        /// Eased fill from 0 to 1 that the needle draws. Refresh moves it toward the meter's own
        /// fill.
        /// </summary>
        private static float shownFill;
        /// <summary>
        /// Opacity of the whole overlay. It moves toward 1 or 0 at 7 per second, so a full fade
        /// takes about 0.14 s.
        /// </summary>
        private static float alpha;
        /// <summary>
        /// The last rank laid out by SetRank. -1 stands for no combo, so -2 differs from every
        /// value Refresh can compute. That forces a layout on the first Refresh and again after a
        /// fade-out.
        /// </summary>
        private static int shownRank = -2;

        // Pulse clocks: when the rank last rose and when it last fell. A clock at -10 means the
        // pulse is long over.
        private static float rankUpAt = -10f, hitAt = -10f;

        // When each feed line first appeared, for its slide-in.
        private static readonly System.Collections.Generic.Dictionary<FeedLine, float> FeedBorn = new System.Collections.Generic.Dictionary<FeedLine, float>();

        /// <summary>
        /// Dark and bright ends of the blood tint. Each run and drop takes its colour from
        /// somewhere between them.
        /// </summary>
        private static readonly Color Blood = new Color(0.5f, 0.02f, 0.05f);
        private static readonly Color BloodBright = new Color(0.84f, 0.08f, 0.15f);
        /// <summary>
        /// Indexed directly by rank, as are InitialColors and Tiers, so each needs an entry for
        /// every rank the meter can report. RankColor substitutes Cream for -1.
        /// </summary>
        private static readonly Color[] RankColors =
        {
            Hex(0x99B4D4), Hex(0xA9CD8B), Hex(0xDDB665), Hex(0xEEE7D5), Hex(0xF6CF58), Hex(0xF3879E), Hex(0xFF4D5A), Hex(0xFFF1DC)
        };
        /// <summary>
        /// Ink for the tier letters per rank. StyleInitial's default style and case 2 use it.
        /// </summary>
        private static readonly Color[] InitialColors =
        {
            Hex(0x7EA6DE), Hex(0x8CC968), Hex(0xE8AA3A), Hex(0xFFF4DA), Hex(0xFFC52E), Hex(0xFF6B93), Hex(0xFF2B45), Hex(0xFFFFFF)
        };
        /// <summary>
        /// Picks the branch in StyleInitial; the value 1 falls through to the default branch.
        /// </summary>
        private static int initialStyle = 1;
        /// <summary>
        /// Picks between PlaceBackdrop's two layouts.
        /// </summary>
        private static bool backdropRight = true;
        /// <summary>
        /// Rank index 6 gets the bloody needle art. Entering it splashes blood, and falling from it
        /// runs blood off the word.
        /// </summary>
        private const int BloodyRank = 6;
        /// <summary>
        /// SetRank cuts tier.Length characters off the front of the rank name below the top rank,
        /// so each such name must be at least that long. An empty entry leaves prefix empty, and
        /// StyleInitial then does nothing.
        /// </summary>
        private static readonly string[] Tiers = { "D", "C", "B", "A", "S", "SS", "SSS", "" };
        /// <summary>
        /// Indexed by a feed line's weight, which FeedColor clamps into 0..4.
        /// </summary>
        private static readonly Color[] FeedColors = { Cream, Hex(0xE6C477), Hex(0xF7A1B4), Hex(0xFF4D5A), Hex(0xFFE08A) };
        /// <summary>
        /// Colour of the ×N repeat count that FeedText appends.
        /// </summary>
        private static readonly Color CountColor = Hex(0xD8B46A);
        /// <summary>
        /// Top and bottom colours of the top-rank word. SlashCut's copy uses them as a gradient,
        /// and Shine blends from them when it writes vertex colours.
        /// </summary>
        private static readonly Color DivineTop = Hex(0xFFF6DE);
        private static readonly Color DivineBottom = Hex(0xE2A93C);
        private static readonly Color GlintGold = Hex(0xFFEAA8);
        private static readonly Color DivineGlow = Hex(0xFFC548);
        private static readonly Color DivineInk = Hex(0x5E360B);
        /// <summary>
        /// BackdropAlpha is the resting opacity of the big tier letters. Animate flashes them to
        /// 0.42 after a rise, and they ease back to this value.
        /// </summary>
        private const float BackdropSize = 108f;
        private const float BackdropAlpha = 0.14f;
        private const float BackdropBaseline = -60f;
        /// <summary>
        /// Offset from the word's centre used as the centre of the top-rank glow, rays, burst,
        /// slash and cut.
        /// </summary>
        private static readonly Vector2 SilksongMiddle = new Vector2(0f, 17.68f);
        /// <summary>
        /// Downward accelerations, in canvas units per second squared, for the blood drops and for
        /// the falling halves of the cut word.
        /// </summary>
        private const float DropGravity = 1500f;
        private const float PieceGravity = 1000f;
        /// <summary>
        /// Rotating right by -10° gives the direction (0.985, -0.174), so the cut runs down toward
        /// the right.
        /// </summary>
        private const float CutAngle = -10f;
        // For this long the word is not drawn at all.
        private const float SlashedFor = 0.36f;

        // One effect of a second or two on the HUD, built when it begins and thrown away when
        // it ends, so nothing hangs around. Whatever it creates goes through Own, and Ghost
        // makes a copy of the word.
        private abstract class Moment
        {
            /// <summary>
            /// An unscaled time from which subclasses measure their age. BloodSplash passes a time
            /// in the future, so its Tick can see a negative age.
            /// </summary>
            protected readonly float Start;
            /// <summary>
            /// Everything End destroys. A component is recorded as its GameObject.
            /// </summary>
            private readonly System.Collections.Generic.List<Object> owned = new System.Collections.Generic.List<Object>();

            protected Moment(float start) { Start = start; }

            // The return is whether it should run again next frame.
            public abstract bool Tick(float now);

            /// <summary>
            /// Destroys every recorded object that still exists. The bool test skips any that are
            /// already gone.
            /// </summary>
            public void End()
            {
                foreach (Object thing in owned)
                    if (thing) Object.Destroy(thing);
            }

            /// <summary>
            /// Returns its argument unchanged, so it can wrap a creation call inline.
            /// </summary>
            protected T Own<T>(T thing) where T : Object
            {
                // Storing the GameObject rather than the component makes End remove the whole
                // node, not just one component on it.
                owned.Add(thing is Component component ? (Object)component.gameObject : thing);
                return thing;
            }

            /// <summary>
            /// Copies the current rank word under block. The effect can then animate the copy while
            /// the live word is hidden or rewritten by SetRank.
            /// </summary>
            protected RectTransform Ghost(string name)
            {
                RectTransform ghost = Copy(word, block, name);
                Own(ghost.gameObject);
                return ghost;
            }

            // A self-contained copy of something laid out once: its texts get materials of their
            // own, and the rays and glow under the word are turned off in it.
            protected RectTransform Copy(RectTransform original, Transform parent, string name)
            {
                // Instantiate copies the current state. Scale is reset so a rise swell in progress
                // is not baked in, and alpha is set to 1 because wordGroup may be faded out. The
                // original must carry a CanvasGroup on its root; both callers pass the word or a
                // copy of it.
                RectTransform copy = (RectTransform)Object.Instantiate(original.gameObject, parent).transform;
                copy.name = name;
                copy.localScale = Vector3.one;
                copy.GetComponent<CanvasGroup>().alpha = 1f;
                foreach (TextMeshProUGUI text in copy.GetComponentsInChildren<TextMeshProUGUI>(true))
                    text.fontSharedMaterial = Own(new Material(text.fontSharedMaterial));
                // Looks up the top-rank rays and glow by the names Build gives them, so a copy
                // shows only the letters.
                foreach (string effect in new[] { "Silksong rays", "Silksong glow" })
                {
                    Transform thing = copy.Find(effect);
                    if (thing) thing.gameObject.SetActive(false);
                }
                return copy;
            }
        }

        // The word's copy soaks red and sinks, and blood runs down from it.
        private sealed class BloodRunOff : Moment
        {
            /// <summary>
            /// The latest run starts at 0.15 s, grows for at most 0.5 s and then fades over 0.25 s,
            /// which ends exactly at Life = 0.9 s.
            /// </summary>
            private const int RunCount = 14;
            private const float Life = 0.9f;

            private readonly RectTransform ghost;
            private readonly CanvasGroup ghostGroup;
            /// <summary>
            /// The position after the pivot change. Tick adds the sinking offset to it.
            /// </summary>
            private readonly Vector2 ghostAt;
            private readonly TMP_Text[] texts;
            /// <summary>
            /// Each text's original colours as a gradient. Tick blends them toward Blood.
            /// </summary>
            private readonly VertexGradient[] looks;
            private readonly Image[] runs = new Image[RunCount];
            private readonly Vector2[] origins = new Vector2[RunCount];
            private readonly float[] lengths = new float[RunCount];
            private readonly float[] starts = new float[RunCount];
            private readonly float[] durations = new float[RunCount];

            public BloodRunOff(float now) : base(now)
            {
                ghost = Ghost("SSSILKSTORM running off");

                // Sinks from a point above its middle rather than from its top.
                Vector2 focus = new Vector2(0.5f, 0.7f);
                // Moving the position by (focus − pivot) × size before changing the pivot keeps
                // the copy where it was, so only the point it scales about changes. With a centre
                // pivot and a 440×120 copy, it moves up 0.2 × 120 = 24.
                ghost.anchoredPosition += Vector2.Scale(focus - ghost.pivot, ghost.sizeDelta);
                ghost.pivot = focus;
                ghostAt = ghost.anchoredPosition;
                ghostGroup = ghost.GetComponent<CanvasGroup>();

                texts = ghost.GetComponentsInChildren<TMP_Text>();
                looks = new VertexGradient[texts.Length];
                for (int i = 0; i < texts.Length; i++)
                {
                    // A text with no gradient gets its flat colour as one. Its colour is then set
                    // to white so that it does not tint the gradient Tick writes.
                    looks[i] = texts[i].enableVertexGradient ? texts[i].colorGradient
                        : new VertexGradient(texts[i].color);
                    texts[i].enableVertexGradient = true;
                    texts[i].color = Color.white;
                }

                // LeaveRank builds this effect before SetRank, so the width is still that of the
                // word being left. Runs start anywhere across the middle 92% of it.
                float width = shownWordWidth;
                for (int i = 0; i < RunCount; i++)
                {
                    // One random t drives length, duration and thickness together, so long runs
                    // are also slow and thick. Squaring t for the length makes most runs short.
                    // For example, t = 0.5 gives a length of 25 + 125 × 0.25 ≈ 56, a duration of
                    // 0.375 s and a thickness of 11.
                    float t = Random.value;
                    origins[i] = new Vector2(Random.Range(-0.46f, 0.46f) * width, Random.Range(-2f, 10f));
                    lengths[i] = Mathf.Lerp(25f, 150f, t * t);
                    starts[i] = Random.Range(0f, 0.15f);
                    durations[i] = Mathf.Lerp(0.25f, 0.5f, t);

                    float thickness = Mathf.Lerp(7f, 15f, t);
                    // InFront places the run at WordCenter plus its origin, with zero height. Tick
                    // grows the height.
                    Image run = Own(InFront("Blood run", HudArt.BloodRun, origins[i],
                        new Vector2(thickness, 0f)));
                    // A sliced sprite with a multiplier of 16/thickness scales the sprite's
                    // borders in step with the run's width. Thin and thick runs therefore keep the
                    // same cap shape.
                    run.type = Image.Type.Sliced;
                    run.pixelsPerUnitMultiplier = 16f / thickness;
                    // With a top-centre pivot, added height extends the run downward from its
                    // origin.
                    run.rectTransform.pivot = new Vector2(0.5f, 1f);
                    run.color = Color.Lerp(Blood, BloodBright, Random.Range(0.25f, 0.7f));
                    runs[i] = run;
                }
            }

            public override bool Tick(float now)
            {
                float t = now - Start;

                // The blood fills the letters first, then the letters fade.
                float fill = Mathf.Clamp01(t / 0.08f);
                // At t = 0.04 the letters are halfway to Blood. From 0.08 to 0.48 s only the top
                // corners lose alpha, so the letters drain from the top down.
                float vanish = Mathf.Clamp01((t - 0.08f) / 0.4f);
                for (int i = 0; i < texts.Length; i++)
                {
                    VertexGradient look = Toward(looks[i], Blood, fill);
                    look.topLeft.a = look.topRight.a = 1f - vanish;
                    texts[i].colorGradient = look;
                }

                // falling grows as the square of t/0.6, accelerating. By 0.6 s the copy is
                // stretched to 2.4 times its height and has dropped 30 units.
                float falling = Square(Mathf.Clamp01(t / 0.6f));
                ghost.localScale = new Vector3(1f, 1f + 1.4f * falling, 1f);
                ghost.anchoredPosition = ghostAt + new Vector2(0f, -30f) * falling;
                // The whole copy fades out between 0.25 s and 0.65 s.
                ghostGroup.alpha = 1f - Mathf.Clamp01((t - 0.25f) / 0.4f);

                for (int i = 0; i < RunCount; i++)
                {
                    // appear is negative before a run's start, which keeps grow at 0 and the run
                    // at zero height.
                    float appear = t - starts[i];
                    float grow = Mathf.Clamp01(appear / durations[i]);
                    float sit = Mathf.Max(0f, appear - durations[i]);

                    RectTransform rectangle = runs[i].rectTransform;
                    // Once grown, a run slides down at twice its length per second of sit and
                    // fades out over 0.25 s. Its rgb is read back each frame and kept.
                    rectangle.sizeDelta = new Vector2(rectangle.sizeDelta.x, lengths[i] * Square(grow));
                    rectangle.anchoredPosition = WordCenter + origins[i] + new Vector2(0f, -2f) * (lengths[i] * sit);
                    runs[i].color = WithAlpha(runs[i].color, 0.95f * (1f - Mathf.Clamp01(sit / 0.25f)));
                }
                return t < Life;
            }
        }

        private static float radianceAt = -10f; // when the top rank was last reached, for its halo

        // The burst is white first and gold a beat later.
        private sealed class Burst : Moment
        {
            private const float Life = 0.6f;

            private readonly Image flare;
            private readonly Image streak;
            /// <summary>
            /// Read when the burst is built, which is after SetRank has measured the top-rank word.
            /// </summary>
            private readonly float width = shownWordWidth;

            public Burst(float now) : base(now)
            {
                // Both start at zero size, and Tick sizes them from the first frame on.
                flare = Own(Behind("Silksong burst", HudArt.Halo, SilksongMiddle, Vector2.zero));
                streak = Own(InFront("Silksong streak", HudArt.Stroke, SilksongMiddle, Vector2.zero));
            }

            public override bool Tick(float now)
            {
                float t = Mathf.Clamp01((now - Start) / Life);
                // An ease-out cubic. At t = 0.5 it is 1 − 0.125 = 0.875, so the flare is mostly
                // grown by the midpoint.
                float spread = 1f - Mathf.Pow(1f - t, 3);

                flare.rectTransform.sizeDelta = Vector2.Lerp(new Vector2(width * 0.4f, WordSize), new Vector2(width * 2.4f, 380f), spread);
                // The colour runs from white to DivineGlow while alpha falls from 0.95 as (1 −
                // t)^1.5.
                flare.color = WithAlpha(Color.Lerp(Color.white, DivineGlow, t), 0.95f * Mathf.Pow(1f - t, 1.5f));
                // The streak widens to the word plus 460 units on an ease-out square and thins
                // from 28 to 8.
                streak.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(60f, width + 460f, 1f - Square(1f - t)), Mathf.Lerp(28f, 8f, t));
                streak.color = WithAlpha(Color.white, Square(1f - t));
                return t < 1f;
            }
        }

        // The slash and the halves that fall: the word is cut along a slanted line and the two
        // halves slip apart and drop.
        private sealed class SlashCut : Moment
        {
            /// <summary>
            /// The stroke draws across in CutTime, and the halves slide apart over the SlipTime
            /// after it. Their alpha reaches 0 at 1.0 s, before Life ends the effect.
            /// </summary>
            private const float Life = 1.15f;
            private const float CutTime = 0.07f;
            private const float SlipTime = 0.13f;
            private const float SlashHeight = 22f;
            /// <summary>
            /// Along is the cut's direction and Across is its normal, both unit vectors turned by
            /// CutAngle.
            /// </summary>
            private static readonly Quaternion Turn = Quaternion.Euler(0f, 0f, CutAngle);
            private static readonly Vector2 Along = (Vector2)(Turn * Vector3.right);
            private static readonly Vector2 Across = (Vector2)(Turn * Vector3.up);

            private readonly Image slash;
            private readonly Image fading;
            private readonly Piece[] pieces;
            /// <summary>
            /// Fixed when the effect is built. The halves sit here and move relative to it, and the
            /// cut line passes through it.
            /// </summary>
            private readonly Vector2 cutPoint = WordCenter + SilksongMiddle;
            /// <summary>
            /// Taken in LeaveRank before SetRank, so it spans the top-rank word being cut, plus
            /// 160.
            /// </summary>
            private readonly float slashLength = shownWordWidth + 160f;

            public SlashCut(float now) : base(now)
            {
                // A glow with the width SetRank's top-rank aura formula gives. Tick fades it out,
                // standing in for the aura the live word loses when SetRank turns it off.
                fading = Own(Behind("Silksong light going out", HudArt.Halo, SilksongMiddle,
                    new Vector2(shownWordWidth + 170f, 135.2f)));

                // A full copy that serves only as the template for the two halves. It is owned, so
                // it is destroyed with the effect.
                RectTransform ghost = Ghost("SILKSONG");

                // Find looks up the rest text by the name "Rank" that Build gives it. The live
                // top-rank word has gradients turned off and gets its colours only from Shine's
                // per-frame vertex writes, so the copy is given a top-to-bottom gradient of its
                // own.
                TMP_Text title = ghost.Find("Rank").GetComponent<TMP_Text>();
                title.enableVertexGradient = true;
                title.colorGradient = Gradient(DivineTop, DivineBottom);

                // The upper half slides along the cut and starts falling at 0.26 s, spinning
                // clockwise. The lower half slips the other way, falls first at 0.16 s and spins
                // the other way.
                pieces = new[]
                {
                    new Piece(Half("SILKSONG, upper half", ghost, +1)) { Slip = Along * 30f + Across * 5f, FallsAt = 0.26f, Push = Along * 60f, Spin = -20f },
                    new Piece(Half("SILKSONG, lower half", ghost, -1)) { Slip = Along * -8f - Across * 5f, FallsAt = 0.16f, Push = new Vector2(-15f, 0f), Spin = 12f },
                };
                // This must come after both Half calls: Copy instantiates the template, and an
                // inactive template would give inactive copies.
                ghost.gameObject.SetActive(false);

                // A stroke along the cut.
                Vector2 slashCorner = SilksongMiddle - Along * (slashLength / 2f);
                // slashCorner is the left end of a line of slashLength centred on SilksongMiddle.
                // With the pivot at its left edge and the rotation applied, the width Tick grows
                // draws the stroke from there along the cut.
                slash = Own(InFront("Slash", HudArt.Stroke, slashCorner, new Vector2(0f, SlashHeight)));
                slash.rectTransform.pivot = new Vector2(0f, 0.5f);
                slash.rectTransform.localRotation = Turn;
            }

            // One half of the word: a holder at the cut, a mask turned with the cut that keeps the
            // other half out of it, and the copy turned back so the pair still adds up.
            private RectTransform Half(string name, RectTransform template, float side)
            {
                Vector2 centre = new Vector2(0.5f, 0.5f);
                RectTransform holder = Own(Node(name, block));
                // The holder has zero size and sits at cutPoint. When Piece moves it, the mask and
                // the copy move together.
                Place(holder, new Vector2(1f, 1f), centre, cutPoint, Vector2.zero);

                RectTransform plane = Node("Cut", holder);
                // The mask is a 2400×1000 rectangle whose centre lies 500 units from the cut along
                // Across, on the side given by side (+1 above, −1 below). Its near edge therefore
                // lies on the cut line through cutPoint.
                Vector2 offset = (Vector2)(Turn * new Vector3(0f, 500f * side, 0f));
                Place(plane, centre, centre, offset, new Vector2(2400f, 1000f));
                plane.localRotation = Turn;
                // Mask reads its shape from a Graphic, so an Image is added and then not drawn.
                plane.gameObject.AddComponent<Image>().raycastTarget = false;
                plane.gameObject.AddComponent<Mask>().showMaskGraphic = false;

                // The copy lives under the turned mask. Turning it back by the inverse and placing
                // it at −(SilksongMiddle + offset) rotated back cancels both the mask's offset and
                // its rotation, putting the copy's centre at WordCenter. At age 0 the two halves
                // therefore line up into the whole word.
                RectTransform copy = Copy(template, plane, name);
                Quaternion turnBack = Quaternion.Inverse(Turn);
                Place(copy, centre, centre, (Vector2)(turnBack * -(Vector3)(SilksongMiddle + offset)), template.sizeDelta);
                copy.localRotation = turnBack;
                return holder;
            }

            public override bool Tick(float now)
            {
                float age = now - Start;

                slash.rectTransform.sizeDelta = new Vector2(slashLength * Mathf.Clamp01(age / CutTime), SlashHeight);
                slash.color = WithAlpha(Color.white, age < CutTime ? 1f : Mathf.Clamp01(1f - (age - CutTime) / 0.25f));
                fading.color = WithAlpha(DivineGlow, 0.4f * Mathf.Clamp01(1f - age / 0.3f));

                // slip eases from 0 to 1 between 0.07 s and 0.2 s, and the halves fade between
                // 0.45 s and 1.0 s.
                float slip = 1f - Square(1f - Mathf.Clamp01((age - CutTime) / SlipTime));
                float alpha = 1f - Mathf.Clamp01((age - 0.45f) / 0.55f);
                foreach (Piece half in pieces)
                    half.Show(cutPoint, age, slip, alpha);

                return age < Life;
            }

            private sealed class Piece
            {
                /// <summary>
                /// Slip is the full slide reached when slip is 1. Push is a steady drift per second
                /// and Spin is degrees per second, both counted from FallsAt.
                /// </summary>
                public Vector2 Slip, Push;
                public float FallsAt, Spin;
                private readonly RectTransform half;
                private readonly CanvasGroup group;

                public Piece(RectTransform half)
                {
                    this.half = half;
                    // Each half has its own CanvasGroup, so its fade does not reach the other
                    // half.
                    group = half.gameObject.AddComponent<CanvasGroup>();
                }

                public void Show(Vector2 cutPoint, float age, float slip, float alpha)
                {
                    // Before FallsAt, falling is 0 and the half only slides. After it, the half
                    // drifts by Push and drops by ½ × PieceGravity × falling²; 0.3 s after it
                    // starts falling it has dropped 45 units.
                    float falling = Mathf.Max(0f, age - FallsAt);
                    half.anchoredPosition = cutPoint + Slip * slip + Push * falling
                        + new Vector2(0f, -0.5f * PieceGravity) * (falling * falling);
                    half.localEulerAngles = new Vector3(0f, 0f, Spin * falling);
                    group.alpha = alpha;
                }
            }
        }

        // A blot of blood spreading out from behind the word, and drops flying off it.
        private sealed class BloodSplash : Moment
        {
            private const int DropCount = 16;
            private const float Life = 0.9f;
            /// <summary>
            /// How long the splash stays at full strength before it fades out, reaching zero at
            /// Life.
            /// </summary>
            private const float Hold = 0.3f;

            private readonly Image splash;
            private readonly Image[] drops = new Image[DropCount];
            private readonly Vector2[] origins = new Vector2[DropCount];
            private readonly Vector2[] velocities = new Vector2[DropCount];
            private readonly float[] flights = new float[DropCount];

            /// <summary>
            /// Start is pushed back by the delay. Until then Tick returns true and changes nothing,
            /// so the effect waits and begins as the word reappears.
            /// </summary>
            public BloodSplash(float now, float delay) : base(now + delay)
            {
                // SetRank has already measured the new word when EnterRank builds this. The splash
                // spans 85% of that word plus WordSize.
                float width = shownWordWidth * 0.85f + WordSize;

                // Behind the word, so the splash reads as something behind it rather than
                // printed over it.
                splash = Own(Behind("Blood splash", HudArt.BloodSplash, new Vector2(0f, 14f), new Vector2(width, 140f)));
                // Created fully transparent, as are the drops, so nothing shows during the delay.
                splash.color = WithAlpha(Blood, 0f);

                for (int i = 0; i < DropCount; i++)
                {
                    // Drops leave at angles between 20° and 160°, so all of them head upward. They
                    // move at 170 to 430 units per second and fly for 0.45 to 0.8 s.
                    origins[i] = new Vector2(Random.Range(-0.4f, 0.4f) * width, Random.Range(-4f, 26f));
                    float angle = Random.Range(20f, 160f) * Mathf.Deg2Rad;
                    velocities[i] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * Random.Range(170f, 430f);
                    flights[i] = Random.Range(0.45f, 0.8f);

                    // Drops are 1.5 times as tall as they are wide. Tick turns each one to follow
                    // its direction of travel.
                    float size = Random.Range(6f, 14f);
                    drops[i] = Own(InFront("Blood drop", HudArt.BloodDrop, origins[i], new Vector2(size, size * 1.5f)));
                    drops[i].color = WithAlpha(Color.Lerp(Blood, BloodBright, Random.value), 0f);
                }
            }

            public override bool Tick(float now)
            {
                float t = now - Start;
                if (t < 0f) return true;

                // Pours out rather than snapping on.
                float spill = Mathf.Lerp(0.35f, 1f, 1f - Square(1f - Mathf.Clamp01(t / 0.12f)));
                // spill eases the scale from 0.35 to 1 over the first 0.12 s.
                splash.rectTransform.localScale = new Vector3(spill, spill, 1f);
                // Full strength for the first 0.3 s, then a linear fade to zero at 0.9 s. At t =
                // 0.6 the strength is 0.5, which gives an alpha of 0.4.
                float strength = t < Hold ? 1f : Mathf.Clamp01(1f - (t - Hold) / (Life - Hold));
                splash.color = WithAlpha(Blood, 0.8f * strength);

                for (int i = 0; i < DropCount; i++)
                {
                    // flown stops at the drop's flight time, so its position freezes there; by
                    // then its alpha has already reached zero.
                    float flown = Mathf.Min(t, flights[i]);
                    // Motion under DropGravity. A drop launched straight up at 300 has, after 0.2
                    // s, risen 60 − 30 = 30 units and stopped climbing.
                    Vector2 velocity = velocities[i] + new Vector2(0f, -DropGravity) * flown;
                    Vector2 offset = velocities[i] * flown + new Vector2(0f, -0.5f * DropGravity) * (flown * flown);

                    RectTransform rectangle = drops[i].rectTransform;
                    rectangle.anchoredPosition = WordCenter + origins[i] + offset;
                    // Adds 90° to the heading from Atan2, so the drop turns to follow its
                    // direction of travel.
                    rectangle.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg + 90f);
                    // Alpha falls as 1 − (t/flight)², slowly at first and then quickly.
                    drops[i].color = WithAlpha(drops[i].color, t < flights[i] ? 1f - Square(t / flights[i]) : 0f);
                }
                return t < Life;
            }
        }

        /// <summary>
        /// The per-frame entry point. It returns without building while the meter is not wanted or
        /// the fonts are not ready, so Build runs only once both hold.
        /// </summary>
        public static void Tick(StyleEngine engine)
        {
            if (engine == null) return;

            bool wanted = Wanted(engine);
            if (!root)
            {
                // FindFonts throttles its own scan, so calling it every frame costs little until
                // it succeeds.
                if (!wanted || !FindFonts()) return;
                Build();
            }

            // Unscaled time keeps the fade and the animations running when the game's time scale
            // is slowed or zero.
            float dt = Time.unscaledDeltaTime;
            alpha = Mathf.MoveTowards(alpha, wanted ? 1f : 0f, dt * 7f);
            group.alpha = alpha;

            // Once fully faded, the root is deactivated and shownRank reset to -2. The next time
            // the meter shows, SetRank lays the word out again, and no rise or fall pulse fires,
            // because both need shownRank ≥ 0.
            if (alpha <= 0f)
            {
                if (root.activeSelf) root.SetActive(false);
                shownRank = -2;
                return;
            }
            // Reactivated as soon as alpha climbs above zero, so the fade-in can be seen.
            if (!root.activeSelf) root.SetActive(true);

            Refresh(engine, dt);
        }

        private static bool Wanted(StyleEngine engine)
        {
            // Shown only when both Plugin settings are on, the hero and the game manager exist,
            // the game is not paused, HudCanvas.IsVisible holds and HudGlobalHide.IsHidden does
            // not.
            if (!Plugin.MeterEnabled.Value || !Plugin.ShowOverlay.Value) return false;
            // After a combo ends, the overlay stays up until its feed lines are gone.
            if (!engine.Meter.InCombo && engine.Feed.Lines.Count == 0) return false;
            GameManager gm = GameManager.instance;
            return HeroController.instance && gm && !gm.isPaused && HudCanvas.IsVisible && !HudGlobalHide.IsHidden;
        }

        // Trajan for the title and Perpetua for the text, looked for every two seconds; after
        // ten seconds without both, whatever font there is stands in.
        private static float fontSearchSince = -1f;

        private static bool FindFonts()
        {
            // Once both faces are set, later calls return straight away.
            if (titleFont && textFont) return true;
            float now = Time.unscaledTime;
            if (now < nextFontSearch) return false;
            nextFontSearch = now + 2f;
            // The ten-second fallback is counted from the first search.
            if (fontSearchSince < 0f) fontSearchSince = now;

            TMP_FontAsset fallback = null;
            TMP_FontAsset maybeTitle = null, maybeText = null;
            int titleMissing = int.MaxValue, textMissing = int.MaxValue;

            foreach (TMP_FontAsset font in Resources.FindObjectsOfTypeAll<TMP_FontAsset>())
            {
                // Skips assets named as fallbacks and the " +border" copies WithBorder makes, so a
                // later search cannot pick up a copy as a candidate.
                if (!font || font.name.Contains("Fallback") || font.name.EndsWith(" +border")) continue;
                // Keeps the first usable asset found, whatever its name.
                fallback = fallback ? fallback : font;

                string lower = font.name.ToLowerInvariant();
                // Names are matched in lower case. A name containing both words counts only as a
                // title face.
                if (lower.Contains("trajan")) Better(font, ref maybeTitle, ref titleMissing);
                else if (lower.Contains("perpetua")) Better(font, ref maybeText, ref textMissing);
            }

            // When both are found, the title face is replaced by a copy with a bordered atlas.
            // WithBorder hands back the original if it cannot make the copy.
            if (maybeTitle && maybeText)
            {
                gameTitle = maybeTitle; gameText = maybeText;
                copyTitle = WithBorder(maybeTitle); copyText = maybeText;
                titleFont = copyTitle; textFont = copyText;
            }
            else if (fallback && now - fontSearchSince > 10f)
            {
                // Past ten seconds, whichever face was found is kept and the missing one is filled
                // by fallback. If no asset was found at all, nothing is set and the search repeats
                // every two seconds.
                Plugin.Log.LogWarning("Stylemeter: game fonts not found (Trajan " + (bool)maybeTitle
                    + ", Perpetua " + (bool)maybeText + "); using " + fallback.name);
                titleFont = maybeTitle ? maybeTitle : fallback;
                textFont = maybeText ? maybeText : fallback;
            }
            return titleFont && textFont;
        }

        // A face with fewer letters missing outranks one with more, and between equals, the
        // SDF build wins.
        private static void Better(TMP_FontAsset font, ref TMP_FontAsset best, ref int bestMissing)
        {
            // The first match of each kind wins because bestMissing starts at int.MaxValue. A tie
            // can only happen after a font has been stored, so best is never null when its name is
            // read.
            int missing = Missing(font);
            if (missing < bestMissing
                || (missing == bestMissing && font.name.EndsWith("SDF") && !best.name.EndsWith("SDF")))
            {
                best = font;
                bestMissing = missing;
            }
        }

        private static int Missing(TMP_FontAsset font)
        {
            // ReadFontDefinition fills the character table first if the asset has not been read
            // yet. A result of 0 means every character in Needed is present.
            if (font.characterDictionary == null) font.ReadFontDefinition();
            int lost = 0;
            foreach (char letter in Needed)
                if (!font.HasCharacter(letter)) lost++;
            return lost;
        }

        // A copy of the font whose atlas has an empty border around it, with every glyph moved
        // by the border so it still points at its own cell.
        private static TMP_FontAsset WithBorder(TMP_FontAsset font)
        {
            // Returns the original when there is no atlas or material, or when the platform
            // reports no texture copy support.
            Texture2D atlas = font.atlas;
            if (!atlas || !font.material || SystemInfo.copyTextureSupport == CopyTextureSupport.None) return font;
            try
            {
                // For a 512×512 atlas: left = ceil(512 × 0.15) = 77 and bottom = 512, giving a
                // 666×1536 padded atlas.
                int left = Mathf.CeilToInt(atlas.width * borderX);
                int bottom = Mathf.CeilToInt(atlas.height * borderY);
                // The margin is added on both sides, so the atlas sits inside at (left, bottom).
                int width = atlas.width + left * 2, height = atlas.height + bottom * 2;

                // Same format as the source and no mipmaps; Graphics.CopyTexture copies raw texel
                // data between compatible formats.
                Texture2D padded = new Texture2D(width, height, atlas.format, false);
                padded.name = atlas.name + " +border";
                padded.wrapMode = TextureWrapMode.Clamp;
                padded.filterMode = atlas.filterMode;
                // A zeroed buffer, sized at one byte per texel for Alpha8 and four otherwise,
                // leaves the margin empty. An exception here lands in the catch, and the original
                // font is used.
                padded.LoadRawTextureData(new byte[width * height * (atlas.format == TextureFormat.Alpha8 ? 1 : 4)]);
                // Apply uploads the texture and drops its CPU-side copy. The GPU copy that follows
                // writes into the uploaded texture.
                padded.Apply(false, true);
                // Copies the whole source atlas into the padded texture at (left, bottom), with
                // the margin left around it.
                Graphics.CopyTexture(atlas, 0, 0, 0, 0, atlas.width, atlas.height, padded, 0, 0, left, bottom);

                Material material = new Material(font.material);
                material.name = font.material.name + " +border";
                // The copied material points at the padded texture, and its texture size
                // properties are set to the new dimensions.
                material.SetTexture("_MainTex", padded);
                material.SetFloat("_TextureWidth", width);
                material.SetFloat("_TextureHeight", height);

                // The new atlas, material and atlas size are set on the copy before
                // ReadFontDefinition rebuilds its character table.
                TMP_FontAsset copy = Object.Instantiate(font);
                copy.name = font.name + " +border";
                copy.atlas = padded;
                copy.material = material;
                copy.fontInfo.AtlasWidth = width;
                copy.fontInfo.AtlasHeight = height;
                copy.ReadFontDefinition();
                // Each glyph's atlas position moves by the margin so it still reads the same
                // pixels inside the padded texture.
                foreach (var glyph in copy.characterDictionary.Values)
                {
                    glyph.x += left;
                    glyph.y += bottom;
                }
                return copy;
            }
            catch (System.Exception error)
            {
                // Any failure during the copy leaves the game's own font in use.
                Plugin.Log.LogWarning("Stylemeter: could not copy the atlas of " + font.name
                    + ", using the game's font: " + error);
                return font;
            }
        }

        private static string Describe(TMP_FontAsset font)
        {
            // Used for the build log: the name, the shader and the missing count, or "-" when
            // there is no font.
            if (!font) return "-";
            return font.name + " (" + (font.material ? font.material.shader.name : "no material")
                + ", " + Missing(font) + " letters missing)";
        }

        /// <summary>
        /// When the title face is not TrajanPro, the meta line and the word below the top rank use
        /// small caps instead.
        /// </summary>
        private static bool TitleIsTrajan => titleFont && titleFont.name.StartsWith("TrajanPro");

        /// <summary>
        /// Creates the whole overlay: a screen-space canvas at sorting order 200, the block, the
        /// backdrop, the word with its hidden top-rank rays and glow, the needle with two reveal
        /// masks, the meta line and the feed rows. The root is left inactive; Tick switches it on
        /// as it fades in.
        /// </summary>
        private static void Build()
        {
            // HudArt.Load must run before the sprites below are read. Any sprite that stays null
            // leaves its Image disabled through Picture.
            HudArt.Load();

            root = new GameObject("Stylemeter HUD");
            // Kept across scene loads so the overlay survives scene changes.
            Object.DontDestroyOnLoad(root);

            Canvas canvas = root.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 200;

            CanvasScaler scaler = root.AddComponent<CanvasScaler>();
            // Scales with screen height against a 1280×720 reference.
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1280f, 720f);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.matchWidthOrHeight = 1f;

            group = root.AddComponent<CanvasGroup>();
            // The group takes no input. Its alpha starts at 0, and Tick sets it each frame.
            group.interactable = false;
            group.blocksRaycasts = false;
            group.alpha = 0f;

            block = Node("Block", root.transform);
            // A 380×330 block set 48 units in from the top-right corner. Animate puts it back
            // there every frame and adds any shake.
            Place(block, new Vector2(1f, 1f), new Vector2(1f, 1f), new Vector2(-48f, -48f), new Vector2(380f, 330f));

            // PlaceBackdrop replaces the alignment given here.
            backdrop = Text("Rank letters", block, titleFont, BackdropSize, TextAlignmentOptions.Baseline);
            PlaceBackdrop();

            // The word, and what paints under it, all aligned to the same centre: the rays, the
            // glow behind the letters, then the letters.
            word = Node("Rank word", block);
            // The word's centre is 180 units left of the block's right edge, which is the middle
            // of the 360-wide bar below it.
            Place(word, new Vector2(1f, 1f), new Vector2(0.5f, 0.5f), new Vector2(-180f, WordY), new Vector2(440f, 120f));
            wordGroup = word.gameObject.AddComponent<CanvasGroup>();

            raysHolder = Node("Silksong rays", word);
            Place(raysHolder, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), SilksongMiddle, Vector2.zero);
            // The rays are squashed to about a third of their height. They stay off until SetRank
            // turns them on at the top rank.
            raysHolder.localScale = new Vector3(1f, 0.34f, 1f);
            rays = Picture("Rays", raysHolder, HudArt.Rays);
            Place(rays.rectTransform, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(560f, 560f));
            raysHolder.gameObject.SetActive(false);

            // Uses HudArt.Aura when there is no halo art. It stays disabled until the top rank.
            aura = Picture("Silksong glow", word, HudArt.Halo ? HudArt.Halo : HudArt.Aura);
            aura.enabled = false;
            // rest is added before prefix, so the tier letters draw over the rest of the name
            // where the two overlap.
            rest = Text("Rank", word, titleFont, WordSize, TextAlignmentOptions.BaselineLeft);
            prefix = Text("Rank initial", word, titleFont, InitialSize, TextAlignmentOptions.BaselineLeft);

            // The bar keeps the art's own proportions.
            barHeight = HudArt.Needle
                ? BarWidth * HudArt.Needle.rect.height / HudArt.Needle.rect.width
                : 45f;

            needle = Node("Needle", block);
            // Pinned to the block's top-right corner, with its top at NeedleTop.
            Place(needle, new Vector2(1f, 1f), new Vector2(1f, 1f), new Vector2(0f, NeedleTop), new Vector2(BarWidth, barHeight));

            // The base is what the bar reads for an empty rank; the lit art and the glow are
            // each revealed up to the fill by a mask of their own.
            unlit = Picture("Needle, unlit", needle, HudArt.Needle);
            // Stretched to fill the needle, so the whole bar shows in the unlit tint.
            unlit.color = Unlit;
            Stretch(unlit.rectTransform);

            // The glow's paint runs past its body on every side, so its mask is widened by that margin.
            Vector2 paint = new Vector2(HudArt.GlowMargin.x * BarWidth, HudArt.GlowMargin.y * barHeight);
            // Both masks start at width 0 and are set back 12 units, the glow mask also by the
            // margin; the images inside are offset to match. That keeps the soft mask edges (12
            // and 22 units) off the bar's start. SetFill sizes the masks so the lit art ends at
            // the fill tip and the glow reaches 8 units past it.
            glowMask = Mask("Glow reveal", needle, new Vector2(-paint.x - 12f, -paint.y), barHeight + paint.y * 2f, 22);
            glow = Picture("Needle glow", glowMask, HudArt.NeedleGlow);
            Pin(glow.rectTransform, new Vector2(12f, 0f), new Vector2(BarWidth + paint.x * 2f, barHeight + paint.y * 2f));
            litMask = Mask("Lit reveal", needle, new Vector2(-12f, 0f), barHeight, 12);
            lit = Picture("Needle, lit", litMask, HudArt.Needle);
            Pin(lit.rectTransform, new Vector2(12f, 0f), new Vector2(BarWidth, barHeight));

            meta = Text("Height and thread", block, titleFont, MetaSize, TextAlignmentOptions.MidlineRight);
            meta.color = Hex(0xE8DFCC);
            meta.characterSpacing = 2f;
            meta.fontStyle = TitleIsTrajan ? FontStyles.Normal : FontStyles.SmallCaps;
            // Right-aligned to the block's right edge, MetaY down from its top.
            Place(meta.rectTransform, new Vector2(1f, 1f), new Vector2(1f, 0.5f), new Vector2(0f, MetaY), new Vector2(380f, 22f));
            Shadow(meta, 0.9f);

            for (int i = 0; i < FeedRows; i++)
            {
                TextMeshProUGUI line = Text("Feed " + i, block, titleFont, FeedSize, TextAlignmentOptions.MidlineRight);
                line.color = Cream;
                line.characterSpacing = 2f;
                // Rows step down by FeedStep from FeedTop. SetFeed rewrites these positions every
                // frame to add its slide.
                Place(line.rectTransform, new Vector2(1f, 1f), new Vector2(1f, 0.5f), new Vector2(0f, FeedTop - FeedStep * i), new Vector2(380f, FeedStep));
                Shadow(line, 0.95f);
                Feed[i] = line;
            }

            // Left inactive and transparent here. Tick activates it.
            root.SetActive(false);
            Plugin.Out("HUD built: fonts " + Describe(titleFont) + " / " + Describe(textFont)
                + ", needle art " + (HudArt.Needle && HudArt.Rapier ? "ok" : "missing"));
        }

        // ---- per frame ---------------------------------------------------------------------

        private static float shownWordWidth;

        /// <summary>
        /// Runs on every visible frame after Build. rank is -1 outside a combo, and a change of
        /// rank is handled once per change.
        /// </summary>
        private static void Refresh(StyleEngine engine, float dt)
        {
            float now = Time.unscaledTime;
            StyleMeter meter = engine.Meter;
            int rank = meter.InCombo ? meter.Rank : -1;

            // A change of rank plays its pulse and redraws its parts once, rather than
            // re-measuring the word and rewriting every line on every frame.
            if (rank != shownRank)
            {
                // Pulses fire only between two real ranks. Coming from -1 or from the -2 reset
                // does not count as a rise or a fall.
                if (shownRank >= 0 && rank > shownRank) rankUpAt = now;
                else if (shownRank >= 0 && rank < shownRank) hitAt = now;
                // This order matters: LeaveRank's effects copy the old word, SetRank lays out the
                // new one, and EnterRank's effects measure the new word.
                LeaveRank(shownRank, rank, now);
                SetRank(rank);
                EnterRank(shownRank, rank, now);
                // The eased fill jumps to the new rank's fill instead of sweeping across from the
                // old one.
                shownFill = meter.InCombo ? meter.Fill / meter.Size : 0f;
                shownRank = rank;
            }

            // The bar runs smooth between steps instead of jumping.
            float target = meter.InCombo ? Mathf.Clamp01(meter.Fill / meter.Size) : 0f;
            // Each frame closes 1 − e^(−12·dt) of the gap, independent of frame rate. At 60 fps
            // that is about 18% a frame, so about 95% of a change is covered in a quarter second.
            shownFill += (target - shownFill) * (1f - Mathf.Exp(-12f * dt));

            SetFill(rank, shownFill, now);
            Animate(rank, now);
            PlayMoments(now);

            SetMeta(engine, rank);
            SetFeed(engine, now);
        }

        private static void SetFill(int rank, float fill, float now)
        {
            bool full = rank == StyleMeter.PeakRank;
            // Below the top rank, an empty meter shows nothing lit. Otherwise the lit length runs
            // from 10% to 99% of the bar.
            float span = fill <= 0f && !full ? 0f : LitStart + fill * LitSpan;
            // At the top rank, at least 27% of the bar (about 97 units) stays lit even with no
            // fill.
            if (full) span = Mathf.Max(span, HiltEnd);

            // A span of 0.545 gives a tip at 196.2. The lit mask is then 208.2 wide, which puts
            // the lit art's end at the tip. The glow mask is 20 units wider than the tip plus the
            // glow margin, which lets the glow run 8 units past it.
            float tip = span * BarWidth;
            litMask.sizeDelta = new Vector2(span <= 0f ? 0f : tip + 12f, litMask.sizeDelta.y);
            float paint = HudArt.GlowMargin.x * BarWidth;
            glowMask.sizeDelta = new Vector2(span <= 0f ? 0f : tip + paint + 12f + 8f, glowMask.sizeDelta.y);

            // At the top rank the glow breathes between 0.6 and 1.0 about every 2.1 s. Below it,
            // the glow holds at 0.75.
            float breathing = full ? 0.8f + 0.2f * Mathf.Sin(now * 3f) : 0.75f;
            glow.color = new Color(1f, 1f, 1f, breathing);

            // At the top rank the word is alight: a held halo behind it, with a glint over it.
            if (full) Halo(now, breathing);
        }

        // The word swells when the rank rises, the backdrop letters flash, and a fall shakes the
        // block and flushes the word red.
        private static void Animate(int rank, float now)
        {
            // A rise swells the word by 25%, or 35% at the top rank, easing back over 0.3 s with
            // the square of the time left. rankUpAt starts at -10, so nothing swells at start-up.
            float sinceUp = now - rankUpAt;
            float kick = rank == StyleMeter.PeakRank ? 0.35f : 0.25f;
            float scale = sinceUp < 0.3f ? 1f + kick * Square(1f - sinceUp / 0.3f) : 1f;
            word.localScale = new Vector3(scale, scale, 1f);

            Color colour = RankColor(rank);
            // The backdrop flashes to 0.42 on a rise and fades linearly back to BackdropAlpha over
            // 0.6 s.
            float flash = sinceUp < 0.6f ? Mathf.Lerp(0.42f, BackdropAlpha, sinceUp / 0.6f) : BackdropAlpha;
            backdrop.color = new Color(colour.r, colour.g, colour.b, flash);

            float sinceHit = now - hitAt;
            // A fall shakes the block by up to 7 units around its fixed spot, shrinking linearly
            // to nothing over 0.3 s.
            float shake = sinceHit < 0.3f ? (1f - sinceHit / 0.3f) * 7f : 0f;
            Vector2 jitter = shake > 0f ? Random.insideUnitCircle * shake : Vector2.zero;
            block.anchoredPosition = new Vector2(-48f, -48f) + jitter;

            // At the top rank, rest keeps the colour SetRank gave it, since Shine drives its look.
            if (rank == StyleMeter.PeakRank) return;
            // Below the top rank this writes rest.color every frame. A recent fall starts it fully
            // red, and it returns to the rank colour over 0.25 s.
            float red = sinceHit < 0.25f ? 1f - sinceHit / 0.25f : 0f;
            rest.color = Color.Lerp(colour, new Color(1f, 0.23f, 0.23f), red);
        }

        private static void SetMeta(StyleEngine engine, int rank)
        {
            // Empty outside a combo.
            if (rank < 0)
            {
                meta.text = "";
                return;
            }
            // Formatted with one or two decimals in the invariant culture, so 2 prints as "2.0"
            // and 1.25 as "1.25". The thread state follows, lower-cased and six spaces on, only
            // when there is a last source.
            float height = engine.Height.Current(engine.Now);
            string source = engine.Threads.LastSource;
            string thread = source == null ? ""
                : "      thread: " + ThreadSet.StateOf(engine.Threads.Tension(source)).ToString().ToLowerInvariant();
            meta.text = "height x" + height.ToString("0.0#", System.Globalization.CultureInfo.InvariantCulture) + thread;
        }

        private static void SetFeed(StyleEngine engine, float now)
        {
            // Fills the six rows from the engine's list in order, and blanks the rows past its
            // end.
            System.Collections.Generic.IReadOnlyList<FeedLine> lines = engine.Feed.Lines;
            // ExpiresAt is measured in the engine's clock, while now is unscaled time and drives
            // the slide. The fade uses only clock and the slide only now.
            float clock = engine.Now;
            for (int i = 0; i < FeedRows; i++)
            {
                TextMeshProUGUI row = Feed[i];
                if (i >= lines.Count)
                {
                    row.text = "";
                    continue;
                }

                FeedLine entry = lines[i];
                float born;
                // The first time a line is seen, its slide starts.
                if (!FeedBorn.TryGetValue(entry, out born)) FeedBorn[entry] = born = now;

                row.text = FeedText(entry);
                // Fades out over the last half second before the line expires. With 0.2 s left,
                // the factor is 0.4.
                float fade = Mathf.Clamp01((entry.ExpiresAt - clock) / 0.5f);
                Color colour = FeedColor(entry.Weight);
                row.color = new Color(colour.r, colour.g, colour.b, FeedOpacity[i] * fade);
                // New lines slide in from the right.
                float slide = Mathf.Clamp01((now - born) / 0.15f);
                // Starts FeedStep (24) units to the right and eases in over 0.15 s.
                row.rectTransform.anchoredPosition = new Vector2(FeedStep * Square(1f - slide), FeedTop - FeedStep * i);
            }

            // Pruning only once the dictionary grows past 32 keeps the scan off most frames. It
            // drops lines that are no longer in the feed.
            if (FeedBorn.Count > 32)
            {
                System.Collections.Generic.List<FeedLine> gone = new System.Collections.Generic.List<FeedLine>();
                foreach (FeedLine known in FeedBorn.Keys)
                    if (!Contains(lines, known)) gone.Add(known);
                foreach (FeedLine old in gone)
                    FeedBorn.Remove(old);
            }
        }

        private static bool Contains(System.Collections.Generic.IReadOnlyList<FeedLine> lines, FeedLine line)
        {
            // Compares by reference, so only the same line object counts as present.
            for (int i = 0; i < lines.Count; i++)
                if (ReferenceEquals(lines[i], line)) return true;
            return false;
        }

        // ---- building blocks ---------------------------------------------------------------

        private static void Underlay(TMP_Text text, Color color, Vector3 look)
        {
            // fontMaterial is the text's own material instance, so other texts using the font are
            // not changed. look packs (softness, dilate, y offset), and the x offset is always 0.
            // UpdateMeshPadding then grows the mesh padding to fit the underlay.
            Material material = text.fontMaterial;
            material.EnableKeyword("UNDERLAY_ON");
            material.SetColor("_UnderlayColor", color);
            material.SetFloat("_UnderlaySoftness", look.x);
            material.SetFloat("_UnderlayDilate", look.y);
            material.SetFloat("_UnderlayOffsetX", 0f);
            material.SetFloat("_UnderlayOffsetY", look.z);
            text.UpdateMeshPadding();
        }

        private static void Outline(TMP_Text text, Color color, float width)
        {
            // SetRank and StyleInitial pass a width of 0 to remove an outline a previous rank set.
            Material material = text.fontMaterial;
            material.SetColor("_OutlineColor", color);
            material.SetFloat("_OutlineWidth", width);
            text.UpdateMeshPadding();
        }

        private static void Shadow(TMP_Text text, float strength)
        {
            // A black underlay at the given opacity with the shared textShadow look.
            Underlay(text, new Color(0f, 0f, 0f, strength), textShadow);
        }

        private static RectTransform Node(string name, Transform parent)
        {
            GameObject node = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the node's local defaults under its new parent.
            node.transform.SetParent(parent, false);
            return (RectTransform)node.transform;
        }

        private static TextMeshProUGUI Text(string name, Transform parent, TMP_FontAsset font, float size, TextAlignmentOptions alignment)
        {
            TextMeshProUGUI text = Node(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
            text.font = font;
            text.fontSize = size;
            text.alignment = alignment;
            // With no wrapping and overflow allowed, long names run past their box instead of
            // breaking. Rich text is on for FeedText's colour and size tags.
            text.enableWordWrapping = false;
            text.OverflowMode = TextOverflowModes.Overflow;
            text.richText = true;
            text.raycastTarget = false;
            text.text = "";
            return text;
        }

        private static Image Picture(string name, Transform parent, Sprite sprite)
        {
            Image image = Node(name, parent).gameObject.AddComponent<Image>();
            image.sprite = sprite;
            image.raycastTarget = false;
            image.preserveAspect = false;
            // Disabled when the sprite is null, so missing art shows nothing rather than a plain
            // rectangle.
            image.enabled = sprite;
            return image;
        }

        private static RectTransform Mask(string name, RectTransform parent, Vector2 corner, float height, int softness)
        {
            RectTransform mask = Node(name, parent);
            // A RectMask2D anchored at the bottom left and starting at zero width. Its softness
            // fades only the horizontal edges, by that many units.
            mask.anchorMin = mask.anchorMax = Vector2.zero;
            mask.pivot = Vector2.zero;
            mask.anchoredPosition = corner;
            mask.sizeDelta = new Vector2(0f, height);
            mask.gameObject.AddComponent<RectMask2D>().softness = new Vector2Int(softness, 0);
            return mask;
        }

        private static void Pin(RectTransform rect, Vector2 corner, Vector2 size)
        {
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.pivot = Vector2.zero;
            rect.anchoredPosition = corner;
            rect.sizeDelta = size;
        }

        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
        }

        private static void Place(RectTransform rect, Vector2 anchor, Vector2 pivot, Vector2 position, Vector2 size)
        {
            // With both anchors on one point, sizeDelta is the absolute size and the position is
            // measured from that point.
            rect.anchorMin = rect.anchorMax = anchor;
            rect.pivot = pivot;
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
        }

        /// <summary>
        /// Color.Lerp under another name, used by StyleInitial.
        /// </summary>
        private static Color Mix(Color from, Color to, float amount) => Color.Lerp(from, to, amount);

        private static float Square(float x) => x * x;

        /// <summary>
        /// Unpacks 0xRRGGBB into an opaque colour.
        /// </summary>
        private static Color Hex(int rgb)
            => new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, 1f);

        /// <summary>
        /// Packs a colour and an alpha as RRGGBBAA for rich-text tags, truncating each channel. An
        /// alpha of 0.75 becomes 191, written "BF".
        /// </summary>
        private static string HexOf(Color colour, float alpha)
            => ((int)(colour.r * 255f)).ToString("X2") + ((int)(colour.g * 255f)).ToString("X2")
                + ((int)(colour.b * 255f)).ToString("X2") + ((int)(alpha * 255f)).ToString("X2");

        private static Color RankColor(int rank) => rank < 0 ? Cream : RankColors[rank];

        /// <summary>
        /// Weights outside the table's range use its first or last colour.
        /// </summary>
        private static Color FeedColor(int weight) => FeedColors[Mathf.Clamp(weight, 0, FeedColors.Length - 1)];

        private static string FeedText(FeedLine line)
        {
            // A line reads "+ Name". The plus takes the weight's colour at 75% alpha, and a
            // smaller ×N count follows when the line repeats.
            string times = line.Count > 1
                ? " <size=80%><color=#" + HexOf(CountColor, 1f) + ">x" + line.Count + "</color></size>"
                : "";
            return "<color=#" + HexOf(FeedColor(line.Weight), 0.75f) + ">+</color> " + line.Name + times;
        }

        // Falling from the bloody rank runs the blood off the word; falling from the top rank
        // cuts it. Either way the word is hidden for a moment.
        private static void LeaveRank(int from, int to, float now)
        {
            // Only falls play anything, and the end of a combo counts as a fall to -1. Leaving the
            // bloody rank hides the word for 0.3 s; leaving the top rank hides it for SlashedFor.
            if (to >= from) return;
            if (from == BloodyRank) { Moments.Add(new BloodRunOff(now)); wordHiddenUntil = now + 0.3f; return; }
            if (from == StyleMeter.PeakRank) { Moments.Add(new SlashCut(now)); wordHiddenUntil = now + SlashedFor; }
        }

        private static void EnterRank(int from, int to, float now)
        {
            // Runs after SetRank. Entering from -1 or from the -2 reset plays nothing. Reaching
            // the bloody rank from any other rank splashes blood. Reaching the top rank restarts
            // the radiance clock and plays the burst.
            if (from < 0 || to == from) return;
            if (to == BloodyRank) { Moments.Add(new BloodSplash(now, from == StyleMeter.PeakRank ? SlashedFor : 0f)); return; }
            if (to == StyleMeter.PeakRank) { radianceAt = now; Moments.Add(new Burst(now)); }
        }

        /// <summary>
        /// Effects in flight. PlayMoments ticks each of them on every visible frame and removes
        /// each one once its Tick returns false.
        /// </summary>
        private static readonly System.Collections.Generic.List<Moment> Moments = new System.Collections.Generic.List<Moment>();

        // Until this passes, the word is not drawn.
        private static float wordHiddenUntil = -10f;

        private static void PlayMoments(float now)
        {
            // Walking backwards means RemoveAt does not skip the next effect.
            for (int i = Moments.Count - 1; i >= 0; i--)
            {
                if (!Moments[i].Tick(now))
                {
                    Moments[i].End();
                    Moments.RemoveAt(i);
                }
            }

            // The word is hidden until wordHiddenUntil and then fades back in over 0.2 s.
            wordGroup.alpha = now < wordHiddenUntil ? 0f
                : Mathf.Clamp01((now - wordHiddenUntil) / 0.2f);
        }

        /// <summary>
        /// Effect sprites are centred on the word's anchored position in the block, plus their own
        /// offsets.
        /// </summary>
        private static Vector2 WordCenter => word.anchoredPosition;

        private static Image InFront(string name, Sprite sprite, Vector2 offset, Vector2 size)
        {
            // Added as the last child of block, so it draws over everything already there.
            Image image = Picture(name, block, sprite);
            Place(image.rectTransform, new Vector2(1f, 1f), new Vector2(0.5f, 0.5f), WordCenter + offset, size);
            return image;
        }

        // Like InFront, but drawn behind the word.
        private static Image Behind(string name, Sprite sprite, Vector2 offset, Vector2 size)
        {
            Image image = InFront(name, sprite, offset, size);
            // Taking the word's sibling index moves the word one place later, so this image draws
            // under it.
            image.transform.SetSiblingIndex(word.GetSiblingIndex());
            return image;
        }

        private static Color WithAlpha(Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);

        /// <summary>
        /// Blends every corner of the gradient toward one colour, alpha included.
        /// </summary>
        private static VertexGradient Toward(VertexGradient look, Color color, float amount)
            => new VertexGradient(
                Color.Lerp(look.topLeft, color, amount), Color.Lerp(look.topRight, color, amount),
                Color.Lerp(look.bottomLeft, color, amount), Color.Lerp(look.bottomRight, color, amount));

        private static void SetRank(int rank)
        {
            // Lays out the word, the backdrop and the needle art for a rank; -1 clears the texts.
            // Refresh calls it once per rank change.
            bool divine = rank == StyleMeter.PeakRank;
            // At the top rank the whole name is the word; below it the tier letters are drawn
            // larger and the rest of the name follows them.
            string title = rank >= 0 ? Tuning.Ranks[rank].Name : "";
            string tier = rank >= 0 ? Tiers[rank] : "";
            Color colour = RankColor(rank);

            backdrop.text = tier;
            backdrop.color = new Color(colour.r, colour.g, colour.b, BackdropAlpha);
            prefix.text = tier;

            StyleInitial(rank);

            rest.fontSize = divine ? TopSize : WordSize;
            rest.characterSpacing = divine ? 4f : 3f;
            // Below the top rank, the name loses the first tier.Length characters, which prefix
            // shows, and the rest is lower-cased. At the top rank the whole name shows as it is.
            rest.text = divine ? title : title.Substring(tier.Length).ToLowerInvariant();
            // Small caps below the top rank when the title face is not TrajanPro.
            rest.fontStyle = !divine && !TitleIsTrajan ? FontStyles.SmallCaps : FontStyles.Normal;

            // Gradients are off for rest. At the top rank, Shine writes its colours straight into
            // the mesh.
            rest.enableVertexGradient = false;
            if (divine)
            {
                rest.color = Color.white;
                // Each branch sets both the outline and the underlay, so nothing from the other
                // branch carries over when the rank moves to or from the top.
                Underlay(rest, new Color(DivineGlow.r, DivineGlow.g, DivineGlow.b, 0.9f), silksongRim);
                Outline(rest, DivineInk, 0.12f);
            }
            else
            {
                rest.color = colour;
                Outline(rest, Color.black, 0f);
                Shadow(rest, 0.85f);
            }

            // The tier letters and the rest are measured and placed together around the word's centre.
            Vector2 centre = new Vector2(0.5f, 0.5f);
            float restWidth = rest.text.Length > 0 ? rest.GetPreferredValues(rest.text).x : 0f;
            float tierWidth = tier.Length > 0 ? prefix.GetPreferredValues(tier).x : 0f;
            float gap = tier.Length > 0 ? 2f : 0f;
            shownWordWidth = tierWidth + gap + restWidth;
            float left = -shownWordWidth / 2f;
            // With a tier 40 wide and a rest 150 wide, shownWordWidth is 192. prefix then starts
            // at -96 and rest at -54, and each box is WordSize wider than its text.
            Place(prefix.rectTransform, centre, new Vector2(0f, 0.5f), new Vector2(left, 0f), new Vector2(tierWidth + WordSize, 120f));
            Place(rest.rectTransform, centre, new Vector2(0f, 0.5f), new Vector2(left + tierWidth + gap, 0f), new Vector2(restWidth + WordSize, 120f));

            // Both need their art. Without it they stay off even at the top rank.
            aura.enabled = divine && aura.sprite;
            raysHolder.gameObject.SetActive(divine && rays.sprite);

            if (divine)
            {
                // At the top rank the glow and the rays are sized to the measured width of the
                // rest text.
                Place(aura.rectTransform, centre, centre, SilksongMiddle, new Vector2(restWidth + 170f, 135.2f));
                rays.rectTransform.sizeDelta = new Vector2(restWidth + 300f, restWidth + 300f);
                rest.ForceMeshUpdate(); // so the glint has this word's glyphs to work over
            }

            // The top rank swaps the needle for the Rapier art. The bloody rank lights the needle
            // with its bloody art and glow when those loaded, and falls back to the plain ones
            // otherwise.
            unlit.sprite = divine ? HudArt.Rapier : HudArt.Needle;
            Sprite lighted = divine ? HudArt.Rapier : rank == BloodyRank ? HudArt.NeedleBloody : HudArt.Needle;
            lit.sprite = lighted ? lighted : HudArt.Needle;
            glow.sprite = divine ? HudArt.RapierGlow : (rank == BloodyRank && HudArt.BloodGlow ? HudArt.BloodGlow : HudArt.NeedleGlow);
            // Each image shows only if it ended up with a sprite.
            unlit.enabled = unlit.sprite;
            lit.enabled = lit.sprite;
            glow.enabled = glow.sprite;
        }

        // What the rank's tier letters take for their ink.
        private static void StyleInitial(int rank)
        {
            // Nothing to style outside a combo or for a rank with no tier letters.
            if (rank < 0 || prefix.text.Length == 0) return;

            Color colour = InitialColors[rank];

            prefix.characterSpacing = 0f;
            prefix.enableVertexGradient = true;
            // A white base colour, so the gradient set below alone gives the letters their ink.
            prefix.color = Color.white;

            switch (initialStyle)
            {
                // Case 0 builds the gradient from the rank's word colour and adds a fixed tinted
                // underlay. Case 2 adds a fixed outline colour and a dark drop shadow. The default
                // branch uses a darker outline of the initial colour and an underlay in that same
                // colour.
                case 0:
                    Color rankColor = RankColors[rank];
                    prefix.colorGradient = Gradient(Mix(rankColor, Color.white, 0.7f), Mix(rankColor, Color.black, 0.4f));
                    Outline(prefix, Color.black, 0f);
                    Underlay(prefix, new Color(1f, 0.8f, 0.45f, 0.55f), initialGlow);
                    break;
                case 2:
                    prefix.colorGradient = Gradient(Mix(colour, Color.white, 0.3f), Mix(colour, Color.black, 0.18f));
                    Outline(prefix, Hex(0xE9C46A), 0.16f);
                    Underlay(prefix, new Color(0f, 0f, 0f, 0.8f), textShadow);
                    break;
                default:
                    prefix.colorGradient = Gradient(Mix(colour, Color.white, 0.3f), Mix(colour, Color.black, 0.18f));
                    Outline(prefix, Mix(colour, Color.black, 0.7f), 0.12f);
                    Underlay(prefix, new Color(colour.r, colour.g, colour.b, 0.55f), new Vector3(0.5f, 0.2f, 0f));
                    break;
            }
        }

        /// <summary>
        /// The top pair and the bottom pair share a colour each, which gives a vertical gradient.
        /// </summary>
        private static VertexGradient Gradient(Color top, Color bottom) => new VertexGradient(top, top, bottom, bottom);

        private static void PlaceBackdrop()
        {
            // When backdropRight is set, the letters are right-aligned to the block's edge with
            // their baseline at BackdropBaseline. Otherwise they are centred on the word's x of
            // -180.
            if (backdropRight)
            {
                backdrop.alignment = TextAlignmentOptions.BaselineRight;
                Place(backdrop.rectTransform, new Vector2(1f, 1f), new Vector2(1f, 0.5f), new Vector2(0f, BackdropBaseline),
                    new Vector2(400f, 160f));
                return;
            }

            backdrop.alignment = TextAlignmentOptions.Baseline;
            Place(backdrop.rectTransform, new Vector2(1f, 1f), new Vector2(0.5f, 0.5f), new Vector2(-180f, -62f),
                new Vector2(400f, 160f));
        }

        // A held light behind the word, brighter just after the top rank is reached, with rays
        // that swell slowly.
        private static void Halo(float now, float pulse)
        {
            // radiant is 1 right after the top rank is reached and 0 from 0.45 s on. At its peak
            // it lifts the aura's alpha to 2.2 times (capped at 1) and the rays' alpha to 3 times.
            float radiant = Radiance(now);
            aura.color = WithAlpha(DivineGlow, Mathf.Min(1f, 0.36f * pulse * (1f + 1.2f * radiant)));
            rays.color = WithAlpha(DivineGlow, 0.22f * pulse * (1f + 2f * radiant));
            // The rays scale between 0.94 and 1.06, about every 3.9 s.
            float swell = 1f + 0.06f * Mathf.Sin(now * 1.6f);
            rays.rectTransform.localScale = new Vector3(swell, swell, 1f);
            Shine(now);
        }

        // A bright band sweeping across the word's letters every three seconds, written straight
        // into the vertex colours: top corners toward white, bottom corners toward gold.
        private static void Shine(float now)
        {
            // Returns when there are no characters or no mesh colours to write.
            TMP_TextInfo info = rest.textInfo;
            if (info == null || info.characterCount == 0 || info.meshInfo == null || info.meshInfo.Length == 0) return;
            Color32[] colours = info.meshInfo[0].colors32;
            if (colours == null) return;

            // sweep runs from 0 to about 2.14 every 3 s. While sweep ≤ 1 (the first 1.4 s), the
            // band crosses from -0.25 to 1.25 of the word's width; no glint shows for the rest of
            // the cycle.
            float sweep = now % 3f / 1.4f;
            float band = -0.25f + sweep * 1.5f;
            float radiant = Radiance(now);
            // Letter positions are normalised from the first character's left edge to the last
            // one's right. The span is at least 1, so the division never divides by zero.
            float start = info.characterInfo[0].bottomLeft.x;
            float span = Mathf.Max(1f, info.characterInfo[info.characterCount - 1].topRight.x - start);

            for (int i = 0; i < info.characterCount; i++)
            {
                TMP_CharacterInfo character = info.characterInfo[i];
                int vertex = character.vertexIndex;
                if (!character.isVisible || vertex + 3 >= colours.Length) continue;

                // Gaussian falloff of width 0.16. A letter 0.16 from the band's centre gets e^-1 ≈
                // 0.37 of the glint.
                float at = ((character.bottomLeft.x + character.topRight.x) * 0.5f - start) / span;
                float glint = sweep <= 1f ? Mathf.Exp(-Square((at - band) / 0.16f)) : 0f;
                // The glint lifts the top toward white and the bottom toward GlintGold. Radiance
                // then pulls both toward white, the bottom only 85% of the way.
                Color32 top = Color.Lerp(Color.Lerp(DivineTop, Color.white, glint), Color.white, radiant);
                Color32 bottom = Color.Lerp(Color.Lerp(DivineBottom, GlintGold, glint), Color.white, radiant * 0.85f);
                // A TMP glyph's four vertices run bottom-left, top-left, top-right, bottom-right,
                // so vertices 0 and 3 take the bottom colour.
                colours[vertex] = bottom;
                colours[vertex + 1] = top;
                colours[vertex + 2] = top;
                colours[vertex + 3] = bottom;
            }
            // Pushes only the colours to the mesh. SetFill calls this through Halo on every
            // top-rank frame, so a rebuilt mesh gets its colours back on the next frame.
            rest.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
        }

        // How much of the flash of reaching the top rank is left.
        private static float Radiance(float now) => Mathf.Clamp01(1f - (now - radianceAt) / 0.45f);
    }
}

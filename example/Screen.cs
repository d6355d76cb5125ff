// The stand-in renderer's screen: every active text of the HUD, of the mod's Options row and of the mod panel with its colour and alpha, and the needle's lit width.
using System;
using System.Linq;
using TMProOld;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Example;

public static class Screen {
    // Screen coordinates are world coordinates on the stand-in's overlay canvas.
    public static Vector2 PositionOf(RectTransform rect) => rect.position;

    public static void Show() {
        var hud = GameObject.Find("Stylemeter HUD");
        var row = GameObject.Find("StylemeterOptions");
        var panel = GameObject.Find("Stylemeter Panel");
        if (!hud && !row && !panel) Console.WriteLine("screen: nothing of the mod's is showing");
        if (hud) {
            var block = hud.transform.Find("Block");
            foreach (var text in hud.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.enabled && t.text != "")) {
                // A text a rank-change effect copied is named after the effect, e.g. "SILKSONG, upper half/Rank".
                var top = text.transform;
                while (top.parent && top.parent != block) top = top.parent;
                string effect = top != text.transform && top.name != "Rank word" ? top.name + "/" : "";
                // With a vertex gradient on, the letters take the colour times the gradient, top to bottom.
                Color ink = text.color, low = text.color;
                if (text.enableVertexGradient) {
                    ink *= text.colorGradient.topLeft;
                    low *= text.colorGradient.bottomLeft;
                }
                Line("hud", text.transform, effect + text.name, text.GetParsedText(), ink, low);
            }
            var lit = (RectTransform)hud.transform.Find("Block/Needle/Lit reveal");
            if (lit) Console.WriteLine($"hud   needle lit width {lit.sizeDelta.x:0.#}");
        }
        var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        foreach (var (where, root) in new[] { ("options", row), ("panel", panel) }.Where(p => p.Item2))
            foreach (var text in root.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
                Line(selected && text.transform.IsChildOf(selected.transform) ? where + ">" : where, text.transform, text.name, text.text, text.color, text.color);
    }

    // The alpha a player sees: the text's own, times every canvas group above it. A text whose middle lies
    // outside a RectMask2D above it is clipped away (the panel's list scrolled past it).
    static void Line(string where, Transform at, string name, string text, Color color, Color low) {
        float alpha = (color.a + low.a) / 2f;
        for (var t = at; t; t = t.parent) {
            foreach (var group in t.GetComponents<CanvasGroup>()) alpha *= group.alpha;
            if (t.GetComponent<RectMask2D>() is { } mask && mask.enabled && t is RectTransform view
                && !view.rect.Contains(view.InverseTransformPoint(at.position))) return;
        }
        string ink = color == low ? Hex(color) : Hex(color) + "/" + Hex(low);
        Console.WriteLine($"{where,-6} {name}: \"{text}\" {ink} alpha {alpha:0.##}");
    }

    static string Hex(Color c) => "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => ((int)Math.Round(Mathf.Clamp01(v) * 255)).ToString("X2")));
}

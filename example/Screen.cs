// The stand-in renderer's screen: every active text of the HUD and of the mod panel with its colour and alpha, and the needle's lit width.
using System;
using System.Linq;
using TMProOld;
using UnityEngine;
using UnityEngine.EventSystems;
using Text = UnityEngine.UI.Text;

namespace Example;

public static class Screen {
    // Screen coordinates are world coordinates on the stand-in's overlay canvas.
    public static Vector2 PositionOf(RectTransform rect) => rect.position;

    public static void Show() {
        var hud = GameObject.Find("Stylemeter HUD");
        var panel = GameObject.Find("Stylemeter Panel");
        if (!hud && !panel) Console.WriteLine("screen: nothing of the mod's is showing");
        if (hud) {
            foreach (var text in hud.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.enabled && t.text != ""))
                Line("hud", text.transform, text.GetParsedText(), text.color);
            var lit = (RectTransform)hud.transform.Find("Block/Needle/Lit reveal");
            if (lit) Console.WriteLine($"hud   needle lit width {lit.sizeDelta.x:0.#}");
        }
        if (panel) {
            var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            foreach (var text in panel.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
                Line(selected && text.transform.IsChildOf(selected.transform) ? "panel>" : "panel", text.transform, text.text, text.color);
        }
    }

    // The alpha a player sees: the text's own, times every canvas group above it.
    static void Line(string where, Transform at, string text, Color color) {
        float alpha = color.a;
        for (var t = at; t; t = t.parent)
            foreach (var group in t.GetComponents<CanvasGroup>()) alpha *= group.alpha;
        Console.WriteLine($"{where,-6} {at.name}: \"{text}\" #{Hex(color.r)}{Hex(color.g)}{Hex(color.b)} alpha {alpha:0.##}");
    }

    static string Hex(float channel) => ((int)Math.Round(Mathf.Clamp01(channel) * 255)).ToString("X2");
}

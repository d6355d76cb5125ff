// Stand-in for Unity's Canvas, CanvasGroup, Camera and RenderMode (UnityEngine, UI module): plain holders.
namespace UnityEngine;

public enum RenderMode { ScreenSpaceOverlay }

[RequireComponent(typeof(RectTransform))]
public sealed class Canvas : Behaviour {
    public RenderMode renderMode { get; set; }
    public int sortingOrder { get; set; }
}

public sealed class CanvasGroup : Behaviour {
    public float alpha { get; set; } = 1f;
    public bool interactable { get; set; } = true;
    public bool blocksRaycasts { get; set; } = true;
}

public sealed class Camera : Behaviour { }

// Stand-in for Unity's Mask, RectMask2D and Shadow (UnityEngine.UI): their settings are kept, nothing is clipped or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Mask : UIBehaviour {
    public bool showMaskGraphic { get; set; } = true;
}

public class RectMask2D : UIBehaviour {
    public Vector2Int softness { get; set; }
}

public class Shadow : UIBehaviour {
    public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
}

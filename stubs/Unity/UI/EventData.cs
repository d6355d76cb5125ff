// Stand-in for Unity's event data (UnityEngine.EventSystems): BaseEventData, AxisEventData, PointerEventData, MoveDirection.
namespace UnityEngine.EventSystems;

public enum MoveDirection { Left, Up, Right, Down }

public class BaseEventData {
    public BaseEventData(EventSystem eventSystem) { }
    public void Use() { }
}

public class AxisEventData : BaseEventData {
    public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    public MoveDirection moveDir { get; set; }
}

public class PointerEventData : BaseEventData {
    public enum InputButton { Left }

    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    public InputButton button { get; set; }
    public Vector2 position { get; set; }
    public Vector2 scrollDelta { get; set; }
    // Null: the stand-in's canvases are screen-space overlays, which have no camera.
    public Camera pressEventCamera { get; set; }
}

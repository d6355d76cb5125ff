// Stand-in for Unity's legacy Input (UnityEngine): the example sets the mouse.
namespace UnityEngine;

public static class Input {
    static readonly bool[] buttons = new bool[3];

    public static Vector3 mousePosition { get; set; }
    public static bool GetMouseButton(int button) => button >= 0 && button < buttons.Length && buttons[button];
    public static void SetMouseButton(int button, bool down) => buttons[button] = down;
}

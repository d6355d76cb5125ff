// Stand-in for Unity's Font and its text enums (UnityEngine, text rendering module).
namespace UnityEngine;

public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

public enum HorizontalWrapMode { Wrap, Overflow }

public enum VerticalWrapMode { Truncate, Overflow }

public class Font : Object {
    public Font() { }
    public Font(string name) { this.name = name; }
}

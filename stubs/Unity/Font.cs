// Stand-in for Unity's Font and its text enums (UnityEngine, text rendering module).
namespace UnityEngine;

public enum FontStyle { Normal, Italic }

public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter, MiddleRight }

public enum HorizontalWrapMode { Wrap, Overflow }

public enum VerticalWrapMode { Truncate, Overflow }

public class Font : Object { }

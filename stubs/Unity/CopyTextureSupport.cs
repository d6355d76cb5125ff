// Stand-in for Unity's CopyTextureSupport (UnityEngine.Rendering).
using System;

namespace UnityEngine.Rendering;

[Flags]
public enum CopyTextureSupport { None = 0, Basic = 1 }

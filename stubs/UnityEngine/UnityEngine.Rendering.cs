// Stand-in for UnityEngine.Rendering: the shadow mode renderers keep.
namespace UnityEngine.Rendering;

public enum ShadowCastingMode : int { Off = 0, On = 1 }

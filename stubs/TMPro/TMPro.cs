// Stand-in for TextMesh Pro: a UI text that keeps its text and settings.
using UnityEngine;

namespace TMPro;

public enum FontStyles : int { Bold = 1 }

public enum TextAlignmentOptions : int { Top = 258 }

public partial class TextMeshProUGUI : UnityEngine.UI.Graphic
{
    public string text { get; set; } = "";
    public TMP_FontAsset font { get; set; }
    public float fontSize { get; set; } = 36f;
    public FontStyles fontStyle { get; set; }
    public TextAlignmentOptions alignment { get; set; }
    public bool enableWordWrapping { get; set; } = true;
}

public partial class TMP_FontAsset : ScriptableObject { }

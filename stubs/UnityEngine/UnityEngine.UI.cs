// Stand-in for UnityEngine.UI: graphics keep their values; a graphic's object gets a RectTransform.
namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public partial class Graphic : MonoBehaviour
{
    public Color color { get; set; } = Color.white;
    public RectTransform rectTransform => transform as RectTransform;
    public bool raycastTarget { get; set; } = true;
}

public partial class Image : Graphic
{
    public Sprite sprite { get; set; }
}

public partial class RawImage : Graphic { }

public partial class LayoutElement : MonoBehaviour
{
    public bool ignoreLayout { get; set; }
}

// Stand-in for TextMeshPro: text components holding their text and colour (nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    // The world-space text: sorted like a renderer.
    public class TextMeshPro : TMP_Text
    {
        public int sortingLayerID { get; set; }
    }
}

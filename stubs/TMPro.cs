// Stand-in for TextMesh Pro (namespace TMPro): a text graphic whose text keeps its rich-text tags.
namespace TMPro {
    public class TextMeshProUGUI : UnityEngine.UI.Graphic {
        public string text = "";
    }
}

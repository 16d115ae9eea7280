// Stand-in for TextMesh Pro (namespace TMPro): text components that keep their text. Nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";

        public void SetText(string sourceText, bool syncTextInputBox) { text = sourceText; }
    }

    // The text in the 3D world (name boards over the racers).
    public class TextMeshPro : TMP_Text { }

    // The text on a UI canvas.
    public class TextMeshProUGUI : TMP_Text { }
}

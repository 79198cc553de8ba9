// Stand-in for TextMesh Pro's TextMeshProUGUI (TMPro): a UI text that holds its string.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Shows a string.
    /// </summary>
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = "";
    }
}

// Stand-in for TextMeshPro: a UI text whose rich text is kept as it is.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }
}

// Stand-in for Unity UI: the components that the scripts use.
using System;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        float current;
        public float maxValue = 1;

        public float value
        {
            get { return current; }
            set { current = Math.Clamp(value, 0, maxValue); }
        }
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    /// <summary>
    /// Places its active children in a row, spacing apart; the stand-in has no widths.
    /// </summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;

        internal void Layout()
        {
            int i = 0;
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    child.localPosition = new Vector3(spacing * i++, 0, 0);
                }
            }
        }
    }
}

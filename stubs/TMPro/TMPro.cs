// Stand-in for TextMeshPro: texts and dropdowns that keep what the scripts set, and the link lookup
// under a point. A plain stand-in written for this project, not the package.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        // With a placeholder, -1 means nothing is chosen.
        public TMP_Text placeholder;
        public TMP_Text captionText;
        int current;
        public int value
        {
            get => current;
            set { current = Mathf.Clamp(value, placeholder != null ? -1 : 0, options.Count - 1); RefreshShownValue(); }
        }
        public void ClearOptions() { options.Clear(); current = placeholder != null ? -1 : 0; }
        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = current >= 0 && current < options.Count ? options[current].text : "";
            if (placeholder != null) placeholder.enabled = current < 0;
        }
        internal override Component CloneShallow()
        {
            var d = (TMP_Dropdown)base.CloneShallow();
            d.options = new List<OptionData>(options);
            return d;
        }
    }

    public static class TMP_TextUtilities
    {
        static readonly Regex Link = new Regex("<link=[^>]*>(.*?)</link>");
        static readonly Regex Tag = new Regex("<[^>]*>");

        // The text is laid out on one line across its rect; returns the index of the link whose
        // characters lie under the point, else -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var rect = text.transform as RectTransform;
            if (rect == null) return -1;
            Vector3 c = rect.position;
            Vector2 half = rect.sizeDelta * 0.5f;
            if (position.x < c.x - half.x || position.x > c.x + half.x || position.y < c.y - half.y || position.y > c.y + half.y) return -1;
            var spans = new List<(int start, int end)>();
            string visible = "";
            int last = 0;
            foreach (Match m in Link.Matches(text.text))
            {
                visible += Tag.Replace(text.text.Substring(last, m.Index - last), "");
                string inner = Tag.Replace(m.Groups[1].Value, "");
                spans.Add((visible.Length, visible.Length + inner.Length));
                visible += inner;
                last = m.Index + m.Length;
            }
            visible += Tag.Replace(text.text.Substring(last), "");
            if (visible.Length == 0) return -1;
            int index = Mathf.Clamp(Mathf.FloorToInt((position.x - (c.x - half.x)) / rect.sizeDelta.x * visible.Length), 0, visible.Length - 1);
            for (int i = 0; i < spans.Count; i++)
                if (index >= spans[i].start && index < spans[i].end) return i;
            return -1;
        }
    }
}

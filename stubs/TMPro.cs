// Stand-in for TextMeshPro (TMPro): text components whose bounds come from the text's lines.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";

        public Bounds textBounds
        {
            get
            {
                var lines = string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n');
                int longest = 0;
                foreach (var l in lines) longest = Math.Max(longest, l.Length);
                return new Bounds(Vector3.zero, new Vector3(longest * 0.05f, lines.Length * 0.1f, 0));
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}

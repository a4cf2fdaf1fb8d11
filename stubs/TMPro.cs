// Stand-in for TextMeshPro (TMPro): texts whose <link="id"> tags are parsed, input fields with an
// editing state, and link hit-testing on a plain monospace layout: from the text's position, one
// unit a character rightwards and one a line downwards, rich-text tags not counted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string id;
        internal int first, length;
        public string GetLinkID() => id;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo;
    }

    public class TMP_Text : MonoBehaviour
    {
        string raw = "", parsed = "";
        public Color color;
        public TMP_TextInfo textInfo { get; private set; } = new() { linkInfo = new TMP_LinkInfo[0] };

        public string text
        {
            get => raw;
            set { raw = value ?? ""; Parse(); }
        }

        /// <summary>The text without its rich-text tags.</summary>
        public string GetParsedText() => parsed;

        void Parse()
        {
            var links = new List<TMP_LinkInfo>();
            var shown = new StringBuilder();
            for (int i = 0; i < raw.Length; i++)
            {
                int end = raw[i] == '<' ? raw.IndexOf('>', i) : -1;
                if (end < 0) { shown.Append(raw[i]); continue; }
                var tag = raw.Substring(i + 1, end - i - 1);
                if (tag.StartsWith("link=")) links.Add(new TMP_LinkInfo { id = tag.Substring(5).Trim('"'), first = shown.Length });
                else if (tag == "/link" && links.Count > 0) links[^1] = links[^1] with { length = shown.Length - links[^1].first };
                i = end;
            }
            parsed = shown.ToString();
            textInfo = new TMP_TextInfo { linkInfo = links.ToArray() };
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// The camera argument is ignored here.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector2 position, Camera camera)
        {
            var origin = text.transform.position;
            int column = (int)MathF.Floor(position.x - origin.x), line = (int)MathF.Floor(origin.y - position.y);
            var lines = text.GetParsedText().Split('\n');
            if (line < 0 || line >= lines.Length || column < 0 || column >= lines[line].Length) return -1;
            int index = lines.Take(line).Sum(l => l.Length + 1) + column;
            return Array.FindIndex(text.textInfo.linkInfo, l => index >= l.first && index < l.first + l.length);
        }
    }

    public class TMP_InputField : MonoBehaviour, ISelectHandler
    {
        public string text { get; set; } = "";
        public bool isFocused { get; private set; }
        public int caretPosition;
        public UnityEvent<string> onSelect = new(), onEndEdit = new();

        public void SetTextWithoutNotify(string value) => text = value;
        public void ActivateInputField() => isFocused = true;
        public void MoveTextEnd(bool shift) => caretPosition = text.Length;
        /// <summary>
        /// Selecting only raises onSelect, and the field has no deselect handler; TextMeshPro's
        /// field by default starts editing when selected and stops when deselected, which here only
        /// ActivateInputField and DeactivateInputField do.
        /// </summary>
        public void OnSelect(BaseEventData eventData) => onSelect.Invoke(text);

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(text);
        }

        /// <summary>Host: keys typed at the caret; ignored unless the field is being edited.</summary>
        public void Type(string keys)
        {
            if (!isFocused) return;
            int caret = Math.Min(caretPosition, text.Length);
            text = text.Insert(caret, keys);
            caretPosition = caret + keys.Length;
        }
    }
}

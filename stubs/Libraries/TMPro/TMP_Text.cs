// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI), font assets and
// enums: the text and its settings are kept and reported back; sizes and character info come from plain
// metrics (half an em a character, 1.2 em a line); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }
    public enum TextWrappingModes { NoWrap = 0, Normal = 1, PreserveWhitespace = 2, PreserveWhitespaceNoWrap = 3 }

    public class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset { }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index, stringLength, lineNumber, pageNumber, vertexIndex;
        public bool isVisible;
        public float pointSize, scale, origin, xAdvance, ascender, baseLine, descender;
        public Vector3 bottomLeft, topLeft, topRight, bottomRight;
        public Color32 color;
        public FontStyles style;
    }

    public struct TMP_LineInfo
    {
        public int characterCount, visibleCharacterCount, spaceCount, wordCount, firstCharacterIndex, firstVisibleCharacterIndex, lastCharacterIndex;
        public float length, lineHeight, ascender, baseline, descender, maxAdvance, width;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount, spaceCount, wordCount, lineCount, pageCount, linkCount, spriteCount, materialCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
        public void Clear() { characterCount = spaceCount = wordCount = lineCount = pageCount = linkCount = spriteCount = 0; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        /// <summary>
        /// This pattern removes any text between angle brackets, whether or not it is a known tag,
        /// so "&lt;b&gt;a&lt;/b&gt;" and "&lt;x&gt;a" both become "a". TextMeshPro instead shows an
        /// unrecognised tag as written.
        /// </summary>
        private static readonly Regex Tag = new Regex("<[^<>]*>");

        private string content = "";
        private float size = 36f;
        private TMP_TextInfo info;
        private bool infoDirty = true;

        public event Action<TMP_TextInfo> OnPreRenderText;

        public virtual string text
        {
            get => content;
            set { var v = value ?? ""; if (v == content) return; content = v; Changed(); }
        }

        private void Changed()
        {
            infoDirty = true;
            havePropertiesChanged = true;
            SetVerticesDirty();
            SetLayoutDirty();
        }

        public float fontSize { get => size; set { if (size == value) return; size = value; Changed(); } }
        /// <summary>
        /// The value is only stored, and the font size never adapts to the rectangle, unlike
        /// TextMeshPro's auto-sizing.
        /// </summary>
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public float lineSpacing { get; set; }
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public bool enableWordWrapping { get => textWrappingMode == TextWrappingModes.Normal || textWrappingMode == TextWrappingModes.PreserveWhitespace; set => textWrappingMode = value ? TextWrappingModes.Normal : TextWrappingModes.NoWrap; }
        // Whether the text, at its size, needs more room than its rectangle gives (wrapped to its width).
        public bool isTextOverflowing
        {
            get
            {
                if (rectTransform == null || string.IsNullOrEmpty(content)) return false;
                var r = rectTransform.rect;
                float w = r.width - margin.x - margin.z, h = r.height - margin.y - margin.w;
                if (!enableWordWrapping && preferredWidth > w + 0.01f) return true;
                return preferredHeight > h + 0.01f;
            }
        }
        public bool richText { get; set; } = true;
        public Vector4 margin { get; set; }
        public bool havePropertiesChanged { get; set; }

        public TMP_TextInfo textInfo { get { if (infoDirty || info == null) BuildTextInfo(); return info; } }

        // Text as shown: without rich-text tags (when rich text is on).
        public string GetParsedText() => richText ? Tag.Replace(content, "") : content;

        public float preferredWidth => TextSize.Width(GetParsedText(), fontSize);
        public float preferredHeight => TextSize.Height(GetParsedText(), fontSize, 1f + lineSpacing / 100f, enableWordWrapping && rectTransform != null ? rectTransform.rect.width - margin.x - margin.z : 0);
        public float flexibleWidth => -1;
        public float flexibleHeight => -1;
        public float minWidth => 0;
        public float minHeight => 0;
        public int layoutPriority => 0;
        public float renderedWidth => Mathf.Min(preferredWidth, rectTransform != null ? rectTransform.rect.width : preferredWidth);
        public float renderedHeight => preferredHeight;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(renderedWidth, renderedHeight, 0));

        // TextMeshPro's {n} and {n:d} placeholders: the n-th value, with d decimals (none when not given).
        private static string Format(string format, params float[] args) =>
            Regex.Replace(format ?? "", @"\{(\d)(?::(\d+))?\}", m =>
            {
                int i = m.Groups[1].Value[0] - '0';
                if (i >= args.Length) return m.Value;
                int decimals = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
                return args[i].ToString("F" + decimals, CultureInfo.InvariantCulture);
            });

        /// <summary>
        /// Both arguments are ignored, so the text info is rebuilt even on an inactive object.
        /// TextMeshPro skips an inactive object unless ignoreActiveState is true.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            BuildTextInfo();
            havePropertiesChanged = false;
            OnPreRenderText?.Invoke(info);
        }

        // Characters and lines of the parsed text, placed with the plain metrics (wrapped to the rectangle).
        private void BuildTextInfo()
        {
            infoDirty = false;
            if (info == null || info.textComponent != this) info = new TMP_TextInfo(this); // a copy made by Instantiate gets its own
            info.Clear();
            string parsed = GetParsedText();
            float adv = fontSize * 0.5f, lineH = fontSize * 1.2f;
            var chars = new TMP_CharacterInfo[parsed.Length];
            var lines = new List<TMP_LineInfo>();
            float width = rectTransform != null ? rectTransform.rect.width : 0;
            // Lines break after a fixed count of characters (width divided by advance), not at
            // word boundaries as TextMeshPro's wrapping does. For example, a width of 180 at size
            // 36 gives an advance of 18 and so 10 characters a line, even mid-word.
            int perLine = enableWordWrapping && width > adv ? (int)(width / adv) : int.MaxValue;
            var origin = rectTransform != null ? new Vector2(rectTransform.rect.xMin, rectTransform.rect.yMax) : Vector2.zero;
            int line = 0, col = 0, lineStart = 0;
            bool inWord = false;
            void EndLine(int last) { lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = last, characterCount = last - lineStart + 1, lineHeight = lineH, width = width, length = (last - lineStart + 1) * adv }); lineStart = last + 1; }
            for (int i = 0; i < parsed.Length; i++)
            {
                char ch = parsed[i];
                if (col >= perLine && ch != '\n') { EndLine(i - 1); line++; col = 0; }
                float x = origin.x + col * adv, top = origin.y - line * lineH;
                chars[i] = new TMP_CharacterInfo
                {
                    character = ch, index = i, stringLength = 1, lineNumber = line, isVisible = !char.IsWhiteSpace(ch), pointSize = fontSize, scale = 1,
                    origin = x, xAdvance = x + adv, ascender = top, descender = top - lineH, baseLine = top - fontSize, vertexIndex = i * 4,
                    bottomLeft = new Vector3(x, top - lineH), topLeft = new Vector3(x, top), topRight = new Vector3(x + adv, top), bottomRight = new Vector3(x + adv, top - lineH),
                    color = color, style = fontStyle,
                };
                bool wordChar = char.IsLetterOrDigit(ch);
                if (wordChar && !inWord) info.wordCount++;
                inWord = wordChar;
                if (ch == ' ') info.spaceCount++;
                if (ch == '\n') { EndLine(i); line++; col = 0; } else col++;
            }
            if (lineStart < parsed.Length) EndLine(parsed.Length - 1);
            info.characterInfo = chars;
            info.characterCount = chars.Length;
            info.lineInfo = lines.ToArray();
            info.lineCount = lines.Count;
            info.pageCount = 1;
            info.materialCount = 1;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            foreach (var c in textInfo.characterInfo)
            {
                if (!c.isVisible) continue;
                int i = vh.currentVertCount;
                vh.AddVert(c.bottomLeft, c.color, Vector2.zero); vh.AddVert(c.topLeft, c.color, Vector2.up);
                vh.AddVert(c.topRight, c.color, Vector2.one); vh.AddVert(c.bottomRight, c.color, Vector2.right);
                vh.AddTriangle(i, i + 1, i + 2); vh.AddTriangle(i + 2, i + 3, i);
            }
        }

        public override void SetVerticesDirty() { infoDirty = true; base.SetVerticesDirty(); }
        public override string ToString() => $"{name} ({GetType().Name}): \"{content}\"";
    }

    public class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }
}

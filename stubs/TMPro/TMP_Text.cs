// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro): they hold the text and
// the figures the code reads. textInfo is laid out from the text with rich-text tags stripped, one glyph quad
// of fontSize x 0.5 wide per character; preferred sizes are the same plain estimate. Nothing is drawn.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Imitates the surface of TextMeshPro's text components. TMP_Text keeps the text, font and
    /// size, and most setters flag Unity's graphic as dirty; those for text and font size also mark
    /// the layout for rebuilding. Reading textInfo, or calling ForceMeshUpdate, lays the text out
    /// with rich-text tags stripped, one quad per character of half the font size wide and the font
    /// size high, in a single mesh. The preferred sizes use the same grid. TextMeshProUGUI and
    /// TextMeshPro add nothing.
    /// </summary>
    public enum TMP_VertexDataUpdateFlags
    {
        None = 0,
        Vertices = 1,
        Uv0 = 2,
        Uv2 = 4,
        Uv4 = 8,
        Colors32 = 16,
        All = 255
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        // Width of one character as a share of the font size, in the plain layout.
        private const float CharWidthFactor = 0.5f;
        // Placeholder character that an inline <sprite> tag stands for.
        private const char SpriteCharacter = '\u25A1';

        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;

        private TMP_TextInfo m_textInfo;
        private bool m_layoutDirty = true;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                string newText = value ?? "";
                if (newText == m_text)
                {
                    return;
                }
                m_text = newText;
                OnTextChanged();
            }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value)
                {
                    return;
                }
                m_fontAsset = value;
                havePropertiesChanged = true;
                SetAllDirty();
            }
        }

        public virtual Material fontSharedMaterial
        {
            get
            {
                if (m_sharedMaterial != null)
                {
                    return m_sharedMaterial;
                }
                return m_fontAsset != null ? m_fontAsset.material : null;
            }
            set
            {
                m_sharedMaterial = value;
                havePropertiesChanged = true;
                SetMaterialDirty();
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                if (m_fontSize == value)
                {
                    return;
                }
                m_fontSize = value;
                MarkLayoutDirty();
            }
        }

        public float fontSizeMax
        {
            get { return m_fontSizeMax; }
            set { m_fontSizeMax = value; }
        }

        /// <summary>
        /// Stored only: nothing in this stub reads autoSizeTextContainer or enableAutoSizing, so
        /// the font size never adjusts. TextMeshPro's auto sizing fits the font size to the
        /// container.
        /// </summary>
        public virtual bool autoSizeTextContainer { get; set; }

        public bool enableAutoSizing { get; set; }

        /// <summary>
        /// GenerateTextInfo ignores this limit, so characters past it are still laid out, and any
        /// non-whitespace one is marked visible. TextMeshPro hides the characters beyond it.
        /// </summary>
        public int maxVisibleCharacters
        {
            get { return m_maxVisibleCharacters; }
            set
            {
                if (m_maxVisibleCharacters == value)
                {
                    return;
                }
                m_maxVisibleCharacters = value;
                havePropertiesChanged = true;
                SetVerticesDirty();
            }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public bool havePropertiesChanged { get; set; }

        /// <summary>
        /// Rebuilds the layout itself when the text or size has changed since the last build.
        /// TextMeshPro's textInfo returns the last generated data until the mesh is regenerated or
        /// ForceMeshUpdate is called.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null || m_layoutDirty)
                {
                    GenerateTextInfo();
                }
                return m_textInfo;
            }
        }

        public float preferredWidth
        {
            get { return GetPreferredValues(m_text).x; }
        }

        public float preferredHeight
        {
            get { return GetPreferredValues(m_text).y; }
        }

        public virtual float minWidth
        {
            get { return 0f; }
        }

        public virtual float flexibleWidth
        {
            get { return -1f; }
        }

        public virtual float minHeight
        {
            get { return 0f; }
        }

        public virtual float flexibleHeight
        {
            get { return -1f; }
        }

        public virtual int layoutPriority
        {
            get { return 0; }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, bool syncTextInputBox)
        {
            text = sourceText;
        }

        public void SetText(StringBuilder sourceText)
        {
            text = sourceText == null ? "" : sourceText.ToString();
        }

        // "{0}" is replaced by the value; "{0:2}" with the value rounded to 2 decimals.
        public void SetText(string sourceText, float arg0)
        {
            SetText(sourceText, arg0, 0f, 0f);
        }

        public void SetText(string sourceText, float arg0, float arg1)
        {
            SetText(sourceText, arg0, arg1, 0f);
        }

        public void SetText(string sourceText, float arg0, float arg1, float arg2)
        {
            if (sourceText == null)
            {
                text = "";
                return;
            }
            float[] args = { arg0, arg1, arg2 };
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < sourceText.Length)
            {
                char c = sourceText[i];
                int close = c == '{' ? sourceText.IndexOf('}', i) : -1;
                if (close > i + 1)
                {
                    string inner = sourceText.Substring(i + 1, close - i - 1);
                    string[] parts = inner.Split(':');
                    int index;
                    int decimals = 0;
                    if (int.TryParse(parts[0], out index) && index >= 0 && index < args.Length
                        && (parts.Length == 1 || int.TryParse(parts[1], out decimals)))
                    {
                        sb.Append(args[index].ToString("F" + decimals, CultureInfo.InvariantCulture));
                        i = close + 1;
                        continue;
                    }
                }
                sb.Append(c);
                i++;
            }
            text = sb.ToString();
        }

        public virtual void UpdateFontAsset()
        {
            havePropertiesChanged = true;
            MarkLayoutDirty();
        }

        public void ForceMeshUpdate()
        {
            ForceMeshUpdate(false, false);
        }

        public virtual void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false)
        {
            GenerateTextInfo();
            havePropertiesChanged = false;
        }

        public virtual void UpdateVertexData()
        {
            UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        }

        /// <summary>
        /// Only the Vertices flag has an effect here: it copies each vertex array into its mesh.
        /// TextMeshPro also uploads the UVs and colours named by the other flags, so a Colors32
        /// update changes nothing in this stub.
        /// </summary>
        public virtual void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            if (m_textInfo == null)
            {
                return;
            }
            for (int i = 0; i < m_textInfo.meshInfo.Length; i++)
            {
                TMP_MeshInfo info = m_textInfo.meshInfo[i];
                if (info.mesh != null && (flags & TMP_VertexDataUpdateFlags.Vertices) != 0)
                {
                    info.mesh.vertices = info.vertices;
                }
            }
        }

        /// <summary>
        /// Empty in this stub, whereas TextMeshPro's components hand the mesh to their renderer
        /// here.
        /// </summary>
        public virtual void UpdateGeometry(Mesh mesh, int index)
        {
        }

        public Vector2 GetPreferredValues()
        {
            return GetPreferredValues(m_text);
        }

        public Vector2 GetPreferredValues(float width, float height)
        {
            return GetPreferredValues(m_text, width, height);
        }

        public Vector2 GetPreferredValues(string text)
        {
            return GetPreferredValues(text, float.PositiveInfinity, float.PositiveInfinity);
        }

        // Plain estimate: lines longer than the width wrap onto further lines.
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            List<int> lineLengths = LineLengths(StripTags(text ?? ""));
            float charWidth = m_fontSize * CharWidthFactor;
            float widest = 0f;
            int lines = 0;
            for (int i = 0; i < lineLengths.Count; i++)
            {
                float lineWidth = lineLengths[i] * charWidth;
                if (lineWidth > width && width > 0f && charWidth > 0f)
                {
                    int perLine = Mathf.Max(1, Mathf.FloorToInt(width / charWidth));
                    lines += Mathf.CeilToInt((float)lineLengths[i] / perLine);
                    lineWidth = perLine * charWidth;
                }
                else
                {
                    lines++;
                }
                widest = Mathf.Max(widest, lineWidth);
            }
            return new Vector2(widest, lines * m_fontSize);
        }

        protected virtual void OnTextChanged()
        {
            havePropertiesChanged = true;
            MarkLayoutDirty();
            TMPro_EventManager.ON_TEXT_CHANGED(this);
        }

        private void MarkLayoutDirty()
        {
            m_layoutDirty = true;
            SetVerticesDirty();
            SetLayoutDirty();
        }

        private static List<int> LineLengths(List<char> chars)
        {
            List<int> lengths = new List<int>();
            if (chars.Count == 0)
            {
                return lengths;
            }
            int current = 0;
            for (int i = 0; i < chars.Count; i++)
            {
                if (chars[i] == '\n')
                {
                    lengths.Add(current);
                    current = 0;
                }
                else
                {
                    current++;
                }
            }
            lengths.Add(current);
            return lengths;
        }

        // The characters shown: tags removed when rich text is on, <br> a line break and <sprite...> one glyph.
        private List<char> StripTags(string source)
        {
            List<char> result = new List<char>(source.Length);
            int i = 0;
            while (i < source.Length)
            {
                char c = source[i];
                if (m_isRichText && c == '<')
                {
                    int close = source.IndexOf('>', i + 1);
                    if (close > i + 1 && source.IndexOf('<', i + 1, close - i - 1) < 0)
                    {
                        string tag = source.Substring(i + 1, close - i - 1).Trim().ToLowerInvariant();
                        if (IsTag(tag))
                        {
                            if (tag == "br")
                            {
                                result.Add('\n');
                            }
                            else if (tag.StartsWith("sprite"))
                            {
                                result.Add(SpriteCharacter);
                            }
                            i = close + 1;
                            continue;
                        }
                    }
                }
                if (c != '\r')
                {
                    result.Add(c);
                }
                i++;
            }
            return result;
        }

        private static bool IsTag(string tag)
        {
            if (tag.Length == 0)
            {
                return false;
            }
            char first = tag[0];
            return char.IsLetter(first) || first == '/' || first == '#';
        }

        private void GenerateTextInfo()
        {
            if (m_textInfo == null)
            {
                m_textInfo = new TMP_TextInfo(this);
            }
            List<char> chars = StripTags(m_text ?? "");
            int count = chars.Count;
            float charWidth = m_fontSize * CharWidthFactor;

            TMP_TextInfo info = m_textInfo;
            info.characterCount = count;
            info.characterInfo = new TMP_CharacterInfo[count];
            info.spaceCount = 0;
            info.spriteCount = 0;

            List<TMP_LineInfo> lines = new List<TMP_LineInfo>();
            TMP_LineInfo line = new TMP_LineInfo();
            line.firstCharacterIndex = 0;
            line.lastVisibleCharacterIndex = -1;
            int column = 0;
            int visibleCount = 0;
            Vector3[] vertices = new Vector3[count * 4];

            for (int i = 0; i < count; i++)
            {
                char c = chars[i];
                bool visible = !char.IsWhiteSpace(c);
                float left = column * charWidth;
                float top = -lines.Count * m_fontSize;
                float bottom = top - m_fontSize;

                TMP_CharacterInfo ci = new TMP_CharacterInfo();
                ci.character = c;
                ci.index = i;
                ci.isVisible = visible;
                ci.lineNumber = lines.Count;
                ci.pointSize = m_fontSize;
                ci.materialReferenceIndex = 0;
                ci.vertexIndex = i * 4;
                ci.bottomLeft = new Vector3(left, bottom, 0f);
                ci.topLeft = new Vector3(left, top, 0f);
                ci.topRight = new Vector3(left + charWidth, top, 0f);
                ci.bottomRight = new Vector3(left + charWidth, bottom, 0f);
                info.characterInfo[i] = ci;

                if (visible)
                {
                    vertices[i * 4 + 0] = ci.bottomLeft;
                    vertices[i * 4 + 1] = ci.topLeft;
                    vertices[i * 4 + 2] = ci.topRight;
                    vertices[i * 4 + 3] = ci.bottomRight;
                    visibleCount++;
                    line.visibleCharacterCount++;
                    line.lastVisibleCharacterIndex = i;
                    if (c == SpriteCharacter)
                    {
                        info.spriteCount++;
                    }
                }
                else if (c == ' ')
                {
                    info.spaceCount++;
                }

                line.characterCount++;
                column++;
                if (c == '\n')
                {
                    line.lastCharacterIndex = i;
                    line.width = (column - 1) * charWidth;
                    line.lineHeight = m_fontSize;
                    lines.Add(line);
                    line = new TMP_LineInfo();
                    line.firstCharacterIndex = i + 1;
                    line.lastVisibleCharacterIndex = -1;
                    column = 0;
                }
            }
            if (line.characterCount > 0)
            {
                line.lastCharacterIndex = count - 1;
                line.width = column * charWidth;
                line.lineHeight = m_fontSize;
                lines.Add(line);
            }

            info.lineCount = lines.Count;
            info.lineInfo = lines.ToArray();
            info.materialCount = 1;

            // There is always one mesh entry, with sprite glyphs as quads inside it. TextMeshPro
            // keeps one entry per material, so sprites and fallback fonts get their own.
            if (info.meshInfo == null || info.meshInfo.Length != 1)
            {
                info.meshInfo = new TMP_MeshInfo[1];
            }
            if (info.meshInfo[0].mesh == null)
            {
                info.meshInfo[0].mesh = new Mesh();
            }
            info.meshInfo[0].vertices = vertices;
            info.meshInfo[0].vertexCount = vertices.Length;
            info.meshInfo[0].mesh.vertices = vertices;

            m_layoutDirty = false;
        }
    }

    public class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
    }

    public class TextMeshPro : TMP_Text, ILayoutElement
    {
    }
}

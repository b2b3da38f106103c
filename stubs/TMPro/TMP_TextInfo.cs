// Stand-in for TextMeshPro's text layout records: TMP_TextInfo, TMP_CharacterInfo, TMP_LineInfo, TMP_MeshInfo.
// Filled by TMP_Text from its text; see TMP_Text.cs.
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Plain layout records filled by TMP_Text. The arrays start empty, not null, and the count
    /// fields are stored apart from them, so an array's length need not match its count.
    /// </summary>
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int lineCount;
        public int materialCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];

        public TMP_TextInfo()
        {
        }

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public int materialReferenceIndex;
        public int vertexIndex;
        public float pointSize;
        public bool isVisible;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int lastVisibleCharacterIndex;
        public float width;
        public float lineHeight;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
    }
}

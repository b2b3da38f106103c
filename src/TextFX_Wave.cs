/*
 * Makes each visible character of a TextMeshPro text bob vertically on a sine wave. Each frame it
 * copies every character's four vertices from the text info into per-material buffers, offsets
 * their y values and pushes the buffers into the meshes. The buffers are reallocated after the
 * TEXT_CHANGED event reports this component. Disabling forces a mesh update.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextFX_Wave : MonoBehaviour
{
    public TMP_Text m_TextComponent;
    bool hasTextChanged;

    public float SpeedMultiplier = 15;
    public float sinDelay = 7;
    public float sinAdd = 2.5f;

    /// <summary>
    /// One vertex array per mesh info entry, indexed [materialIndex][vertexIndex]; it starts empty,
    /// so the first changed-text pass allocates it.
    /// </summary>
    Vector3[][] copyOfVertices = new Vector3[0][];
    TMP_TextInfo textInfo;

    void OnEnable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
        // Forces reallocation on the next Update, since the text may have changed while disabled.
        hasTextChanged = true;
    }

    void OnDisable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
        m_TextComponent.ForceMeshUpdate();
    }

    void ON_TEXT_CHANGED(Object obj)
    {
        if (obj == m_TextComponent)
            hasTextChanged = true;
    }

    public void Update()
    {
        textInfo = m_TextComponent.textInfo;

        if (hasTextChanged)
        {
            // The outer array only grows; text with fewer materials reuses it and leaves extra
            // slots untouched.
            if (copyOfVertices.Length < textInfo.meshInfo.Length)
                copyOfVertices = new Vector3[textInfo.meshInfo.Length][];

            for (int i = 0; i < textInfo.meshInfo.Length; i++)
            {
                // Abandons the frame with hasTextChanged still true, so allocation is retried next
                // frame.
                if (textInfo.meshInfo[i].vertices == null)
                    return;

                int length = textInfo.meshInfo[i].vertices.Length;
                copyOfVertices[i] = new Vector3[length];
            }

            hasTextChanged = false;
        }

        int characterCount = textInfo.characterCount;

        if (characterCount == 0)
            return;

        var lineCount = textInfo.lineCount;
        for (int i = 0; i < lineCount; i++)
        {
            var firstCharacterIndex = textInfo.lineInfo[i].firstCharacterIndex;
            var lastCharacterIndex = textInfo.lineInfo[i].lastCharacterIndex;

            for (int j = firstCharacterIndex; j <= lastCharacterIndex; j++)
            {
                if (!textInfo.characterInfo[j].isVisible)
                    continue;

                int materialIndex = textInfo.characterInfo[j].materialReferenceIndex;
                int vertexIndex = textInfo.characterInfo[j].vertexIndex;

                // Vertices are re-read from the text info every frame, so the offsets do not
                // accumulate.
                copyOfVertices[materialIndex][vertexIndex + 0] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 0];
                copyOfVertices[materialIndex][vertexIndex + 1] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 1];
                copyOfVertices[materialIndex][vertexIndex + 2] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 2];
                copyOfVertices[materialIndex][vertexIndex + 3] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 3];

                // Phase shifts sinDelay radians per character index; with sinDelay 7 and sinAdd
                // 2.5, neighbouring characters are 7 radians apart and each moves at most 2.5
                // units.
                float sin = Mathf.Sin(Time.time * SpeedMultiplier + j * sinDelay) * sinAdd;

                copyOfVertices[materialIndex][vertexIndex + 0].y += sin;
                copyOfVertices[materialIndex][vertexIndex + 1].y += sin;
                copyOfVertices[materialIndex][vertexIndex + 2].y += sin;
                copyOfVertices[materialIndex][vertexIndex + 3].y += sin;
            }
        }

        for (int i = 0; i < textInfo.meshInfo.Length; i++)
        {
            if (i > copyOfVertices.Length - 1)
                continue;

            textInfo.meshInfo[i].mesh.vertices = copyOfVertices[i];
            m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
        }
    }
}

/*
 * Maps keyboard keys bound in Rewired to sprites in a TextMesh Pro sprite sheet.
 * ElementIdentifiers is the authored data. After deserialization it is rebuilt into a dictionary
 * keyed by KeyCodeValue, leaving out entries that are not allowed. GetSprite and GetCode look up
 * the action's keyboardKeyCode and return a Sprite or an inline sprite tag. Keys with no match
 * give null or a placeholder string.
 */
using UnityEngine;
using Rewired;
using System.Collections.Generic;
using TMPro;
using System;

[CreateAssetMenu(fileName = "SpriteMapper_KEYBOARD", menuName = "SpriteMapper_KeyboardOnly")]
public class SpriteMapper_Keyboard : SpriteMapper, ISerializationCallbackReceiver
{

    public TMP_SpriteAsset SpriteSheet;

    public KeySprite[] ElementIdentifiers;     // The data to serialize


    /// <summary>
    /// Both fields are reused across calls to avoid allocations, so each lookup overwrites the
    /// previous result.
    /// </summary>
    private KeySprite res;
    private StringFast codeBuilder = new StringFast(32);

    public string GetSpriteName(ActionElementMap actionElement)
    {
        // This indexes the array directly by elementIdentifierId rather than using the dictionary,
        // so array positions must match the ids.
        return ElementIdentifiers[actionElement.elementIdentifierId].SpriteName;
    }


    private static string MissingString = "(Missing sprite)";


    public enum ElementType
    {
        BUTTON,
        AXIS
    }

    [Serializable]
    public class KeySprite
    {
        public string RewiredName;
        public int KeyCodeValue;
        public string SpriteName;
        public int SpriteID;
        public bool isAllowed = true;
    }

    [SerializeField]
    public Dictionary<int, KeySprite> list = new Dictionary<int, KeySprite>();     // The serialized dictionary


    #region Serialization

    [SerializeField, HideInInspector] private List<int> keys = new List<int>();   // Used for serialization as KVP format
    [SerializeField, HideInInspector] private List<KeySprite> values = new List<KeySprite>();   // Used for serialization as KVP format

    public void OnBeforeSerialize()
    {
        // The dictionary is flattened into parallel lists before saving.
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<int, KeySprite> pair in list)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        // The saved lists are discarded, and the dictionary is rebuilt entirely from
        // ElementIdentifiers.
        list.Clear();
        keys.Clear();
        values.Clear();

        for (int i = 0; i < ElementIdentifiers.Length; i++)
        {
            // Entries that are not allowed are left out, so their keys get the null or placeholder
            // results.
            if (ElementIdentifiers[i].isAllowed == false) continue;
            keys.Add(ElementIdentifiers[i].KeyCodeValue);
            values.Add(ElementIdentifiers[i]);
        }
       

        // Each loop iteration adds one key and one value, so the counts match here.
        if (keys.Count != values.Count)
            throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

        // Dictionary.Add throws if two allowed entries share a KeyCodeValue.
        for (int i = 0; i < keys.Count; i++)
            list.Add(keys[i], values[i]);
    }

    #endregion

    public override int GetElementCount()
    {
        return ElementIdentifiers.Length;
    }



    public override Sprite GetSprite(ActionElementMap actionElement)
    {
        // The key code cast to int must equal the KeyCodeValue stored in the entry.
        if (!list.TryGetValue((int)actionElement.keyboardKeyCode, out res))
        {
            return null;
        }
        if (res == null)
        {
            return null;
        }
        // SpriteID indexes the sheet's sprite list.
        return SpriteSheet.spriteInfoList[res.SpriteID].sprite;
    }

    public override string GetCode(ActionElementMap actionElement)
    {

        if (!list.TryGetValue((int)actionElement.keyboardKeyCode, out res))
        {
            return MissingString;
        }
        if (res == null)
        {
            return MissingString;
        }

        codeBuilder.Clear();
        // For a sheet named Keys and SpriteID 12, this builds <sprite="Keys" index=12>.
        codeBuilder.Append("<sprite=\"");
        codeBuilder.Append(SpriteSheet.name);
        codeBuilder.Append("\" index=");
        codeBuilder.Append(res.SpriteID);
        codeBuilder.Append(">");
        return codeBuilder.ToString();

    }

}

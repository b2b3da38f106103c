/*
 * Stores static dialogue lines keyed by ID. Each staticDialSegment holds one string per language,
 * indexed by the languageEnum value. The dictionary is flattened into parallel keys and values
 * lists before saving and rebuilt after loading. The one-argument GetString uses the language from
 * Settings.S.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Pikuniku.Persistence;

[Serializable]
public class staticDialSegment
{
    public string[] segment;
    public bool hasSprite;
    public InputWorld spriteInput;

    public staticDialSegment(string[] a, bool hasSprite, InputWorld spriteInput)
    {
        segment = a;
        this.hasSprite = hasSprite;
        this.spriteInput = spriteInput;
    }
}

[CreateAssetMenu(fileName = "staticDial_NAME", menuName = "Dialogues/Static Dialoguesheet", order = 1)]
[Serializable]
public class staticDialSO : ScriptableObject, ISerializationCallbackReceiver
{
    [SerializeField] public Dictionary<string, staticDialSegment> list = new Dictionary<string, staticDialSegment>();     // The serialized dictionary


    #region Serialization

    [SerializeField, HideInInspector] private List<string> keys = new List<string>();   // Used for serialization as KVP format
    [SerializeField, HideInInspector] private List<staticDialSegment> values = new List<staticDialSegment>();   // Used for serialization as KVP format


    public string GetString(string ID)
    {
        return GetString(ID, Settings.S.Language);
    }

    /// <summary>
    /// TryGetValue overwrites this field on every lookup and sets it to null on a miss, so the
    /// initial instance is only a placeholder.
    /// </summary>
    staticDialSegment tempSDS = new staticDialSegment(new string[1], false, InputWorld.Action);
    public string GetString(string ID, languageEnum language)
    {
        if (list.TryGetValue(ID, out tempSDS))
        {
            // The language's enum value is the array index. Every segment needs an entry at that
            // position, or the access throws.
            return tempSDS.segment[(int)language];
        }

        // A missing ID returns a readable message instead of throwing.
        return "No segment found for " + ID + " in " + language.ToString();
    }

    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<string, staticDialSegment> pair in list)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        // Unlike the keyboard mapper, this rebuilds from the saved keys and values lists, so those
        // lists are the stored data.
        list.Clear();

        if (keys.Count != values.Count)
            throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

        // Dictionary.Add throws if a key appears twice.
        for (int i = 0; i < keys.Count; i++)
            list.Add(keys[i], values[i]);
    }

    #endregion
}

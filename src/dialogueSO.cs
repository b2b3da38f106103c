/*
 * A dialogue sheet that keeps its entries in a string-keyed dictionary. It makes them serializable
 * by copying the dictionary into parallel key and value lists before Unity saves and rebuilding it
 * from them after load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[Serializable]
[CreateAssetMenu(fileName = "dial_SCENENAME", menuName = "Dialogues/World DialogueSheet", order = 1)]
public class dialogueSO : ScriptableObject, ISerializationCallbackReceiver
{
    
    [SerializeField]
    public Dictionary<string, DialObject> list = new Dictionary<string, DialObject>();

    [SerializeField, HideInInspector]
    private List<string> keys = new List<string>();
    [SerializeField, HideInInspector]
    private List<DialObject> values = new List<DialObject>();

    // save the dictionary to lists
    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<string, DialObject> pair in list)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    // load dictionary from lists
    public void OnAfterDeserialize()
    {
        list.Clear();

        // Lists of different lengths cannot be paired back up, so loading throws rather than
        // silently dropping entries.
        if (keys.Count != values.Count)
            throw new Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

        // Add throws on a repeated key, so the stored keys must be unique.
        for (int i = 0; i < keys.Count; i++)
            list.Add(keys[i], values[i]);
    }
}

/*
 * Wraps a persisted flag stored under ID in DataManager. It reads DefaultValue when no DataManager
 * instance exists and ignores writes in that case.
 */
using Pikuniku.Persistence;
using UnityEngine;

[CreateAssetMenu(fileName = "SaveBool_XXXXX", menuName = "SaveBool")]
public class SaveBool : ScriptableObject
{
    public bool DefaultValue;
    public string ID = string.Empty;

    public void Set(bool newValue = true)
    {
        if(!DataManager.S) return;
        DataManager.Set(ID, newValue);
    }

    public bool Get()
    {
        if(!DataManager.S) return DefaultValue;
        return DataManager.Get(ID, DefaultValue);
    }

    /// <summary>
    /// Does the same lookup as Get, so the asset can be tested directly as a condition.
    /// </summary>
    public static implicit operator bool(SaveBool saveBool)
    {
        if(!DataManager.S) return saveBool.DefaultValue;
        return DataManager.Get(saveBool.ID, saveBool.DefaultValue);
    }
}

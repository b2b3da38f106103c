/*
 * Base asset that maps controller input elements to sprites and rich-text codes; its virtual
 * defaults return "missing", zero and null unless a subclass overrides them.
 */
using UnityEngine;

using Sirenix.OdinInspector;

using Rewired;
using Rewired.Data.Mapping;
using Rewired.Data;

public class SpriteMapper : ScriptableObject 
{
    public bool isSwitch;
    public virtual string GetCode(ActionElementMap actionElement)
    {
        return "missing";
    }
    
    public virtual int GetElementCount()
    {
        return 0;
    }
    
    public virtual Sprite GetSprite(ActionElementMap actionElement)
    {
        return null;
    }
    
    public string GetName()
    {
        return name;
    }
}

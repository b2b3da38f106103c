/*
 * Maps a joystick's Rewired element identifiers to sprites in a TextMeshPro sprite sheet. An
 * element identifier indexes ElementIdentifiers, whose SpriteID in turn indexes the sheet's sprite
 * list. GetSprite returns that sprite, and GetCode builds a TextMeshPro sprite tag for it. Both
 * fall back when the identifier is past the table or the sheet entry has no sprite.
 */
using System;
using System.Reflection;

using UnityEngine;

using Sirenix.OdinInspector;

using Rewired;
using Rewired.Data.Mapping;
using Rewired.Data;
using TMPro;

[CreateAssetMenu(fileName = "SpriteMapper_JOYSTICKTYPE", menuName = "SpriteMapper")]
public class SpriteMapper_Joystick : SpriteMapper
{
    public enum ElementType
    {
        BUTTON,
        AXIS
    }

    [Serializable]
    public class KeySprite
    {
        public string RewiredName;
        public string SpriteName;
        /// <summary>
        /// Index into SpriteSheet.spriteInfoList, used both for the sprite lookup and as the index
        /// in the generated tag.
        /// </summary>
        public int SpriteID;
        public ControllerElementType Type = ControllerElementType.Button;
    }

    public HardwareJoystickMap JoystickMap;
    public TMP_SpriteAsset SpriteSheet;
    public KeySprite[] ElementIdentifiers;

    private StringFast codeBuilder = new StringFast(32);
    private static string MissingString = "(Missing sprite)";

    public string GetSpriteName(int InputID)
    {
        return ElementIdentifiers[InputID].SpriteName;
    }

    public override int GetElementCount()
    {
        return ElementIdentifiers.Length;
    }

    public override Sprite GetSprite(ActionElementMap actionElement)
    {
        if (actionElement.elementIdentifierId >= ElementIdentifiers.Length) return null;
        if (SpriteSheet.spriteInfoList[ElementIdentifiers[actionElement.elementIdentifierId].SpriteID].sprite == null) return null;
        return SpriteSheet.spriteInfoList[ElementIdentifiers[actionElement.elementIdentifierId].SpriteID].sprite;
    }

    public override string GetCode(ActionElementMap actionElement)
    {
        if (actionElement.elementIdentifierId >= ElementIdentifiers.Length) return MissingString;
        if (SpriteSheet.spriteInfoList[ElementIdentifiers[actionElement.elementIdentifierId].SpriteID].sprite == null) return MissingString;
        
        // The builder is reused across calls. For example, a sheet named Pad with SpriteID 4
        // produces <sprite="Pad" index=4>.
        codeBuilder.Clear();
        codeBuilder.Append("<sprite=\"");
        codeBuilder.Append(SpriteSheet.name);
        codeBuilder.Append("\" index=");
        codeBuilder.Append(ElementIdentifiers[actionElement.elementIdentifierId].SpriteID);
        codeBuilder.Append(">");

        return codeBuilder.ToString();
    }
}

/*
 * Stores a TextMeshPro font and a size multiplier for each script family and applies them to text
 * components for a chosen language. GetFont and GetSize use the same mapping. Both Chinese
 * variants share one entry, Japanese, Korean and Russian each have their own, and every other
 * language falls to the Latin entry. SetupTextComponent swaps in the font and its material, then
 * scales the caller's base size.
 */
using UnityEngine;
using TMPro;

[CreateAssetMenu(fileName = "FontSettings", menuName = "Font settings")]
public class FontSettingsSO : ScriptableObject
{
    [System.Serializable]
    public class LanguageSettings
    {
        public TMP_FontAsset Font;
        /// <summary>
        /// Multiplies the caller's default size; for example, 0.8 turns a default of 40 into 32.
        /// </summary>
        [Range(0.5f, 1.5f)] public float PercentageSize = 1;
    }

    public LanguageSettings Font_Latin;
    public LanguageSettings Font_Japanese;
    public LanguageSettings Font_Cyrillic;
    public LanguageSettings Font_Korean;
    public LanguageSettings Font_Chinese;

    public TMP_FontAsset GetFont(languageEnum language)
    {
        switch (language)
        {
            case languageEnum.SCH:
            case languageEnum.TCH: return Font_Chinese.Font;
            case languageEnum.JP: return Font_Japanese.Font;
            case languageEnum.KOR: return Font_Korean.Font;
            case languageEnum.RUS: return Font_Cyrillic.Font;
            default: return Font_Latin.Font;
        }
    }

    public float GetSize(languageEnum language)
    {
        switch (language)
        {
            case languageEnum.SCH:
            case languageEnum.TCH: return Font_Chinese.PercentageSize;
            case languageEnum.JP: return Font_Japanese.PercentageSize;
            case languageEnum.KOR: return Font_Korean.PercentageSize;
            case languageEnum.RUS: return Font_Cyrillic.PercentageSize;
            default: return Font_Latin.PercentageSize;
        }
    }

    public void SetupTextComponent(TextMeshProUGUI textComponent, float defaultSize, languageEnum language)
    {
        textComponent.font = GetFont(language);
        // Sets the shared material from the new font asset so that the material matches the font
        // just assigned.
        textComponent.fontSharedMaterial = GetFont(language).material;
        textComponent.UpdateFontAsset();
        // With auto-sizing on, only the upper size bound is scaled and TextMeshPro picks the
        // actual size below it; otherwise the size is set directly.
        if (textComponent.enableAutoSizing)
        {
            textComponent.fontSizeMax = defaultSize * GetSize(language);
        }
        else
        {
            textComponent.fontSize = defaultSize * GetSize(language);
        }
    }

    /// <summary>
    /// Repeats the steps of the UI overload for world-space TextMeshPro components.
    /// </summary>
    public void SetupTextComponent(TextMeshPro textComponent, float defaultSize, languageEnum language)
    {
        textComponent.font = GetFont(language);
        textComponent.fontSharedMaterial = GetFont(language).material;
        textComponent.UpdateFontAsset();
        if (textComponent.enableAutoSizing)
        {
            textComponent.fontSizeMax = defaultSize * GetSize(language);
        }
        else
        {
            textComponent.fontSize = defaultSize * GetSize(language);
        }
    }
}

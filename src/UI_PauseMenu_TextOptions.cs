/*
 * The language option of the settings menu ("< English >"): a list of languages, each shown by its
 * own name, of which one is selected. OnSelectionChanged (its arrows) moves the selection, wrapping
 * around, and tells OnValueChanged; ForceCurrentlySelected selects a language without telling.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class UI_PauseMenu_TextOptions : MonoBehaviour
{
    public TextMeshProUGUI text;
    public languageEnum[] options = (languageEnum[])System.Enum.GetValues(typeof(languageEnum));
    public string[] optionNames = { "English", "Français", "Español", "日本語", "한국어", "Italiano", "Deutsch", "简体中文", "繁體中文", "Português (Brasil)", "Русский" };

    private int currentIndex;

    public UnityEvent OnValueChanged;

    public languageEnum GetCurrentOptionID()
    {
        return options[currentIndex];
    }

    public void ForceCurrentlySelected(languageEnum language)
    {
        currentIndex = Mathf.Max(0, System.Array.IndexOf(options, language));
        RefreshValue(false);
    }

    public void OnSelectionChanged(int dir)
    {
        currentIndex += dir;

        if (currentIndex < 0)
        {
            currentIndex = options.Length - 1;
        }
        else if (currentIndex >= options.Length)
        {
            currentIndex = 0;
        }

        RefreshValue(true);
    }

    void RefreshValue(bool shouldRefresh)
    {
        if (text)
        {
            int language = (int)options[currentIndex];
            text.text = language < optionNames.Length ? optionNames[language] : options[currentIndex].ToString();
        }

        if (shouldRefresh && OnValueChanged != null)
        {
            OnValueChanged.Invoke();
        }
    }
}

/*
 * An on/off option of the settings menu ("< On >"): currentChoice is its value, shown by the text
 * ids of the two states. OnSelectionChanged (its arrows or its button) flips it and tells
 * OnValueChanged; SetOption sets it, telling OnValueChanged only when asked.
 */
using UnityEngine;
using UnityEngine.Events;

public class UI_PauseMenu_BoolButton : MonoBehaviour
{
    public AutoText_UI autoText;
    public string textID_true = "on";
    public string textID_false = "off";

    public bool currentChoice;

    public UnityEvent OnValueChanged;

    public void SetOption(bool value, bool shouldRefresh)
    {
        currentChoice = value;
        RefreshValue(shouldRefresh);
    }

    public void OnSelectionChanged(int dir)
    {
        SetOption(!currentChoice, true);
    }

    void RefreshValue(bool shouldRefresh)
    {
        if (autoText)
        {
            autoText.SetTextID(currentChoice ? textID_true : textID_false);
        }

        if (shouldRefresh && OnValueChanged != null)
        {
            OnValueChanged.Invoke();
        }
    }
}

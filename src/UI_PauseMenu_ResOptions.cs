/*
 * The screen resolution option of the settings menu ("< 1920 x 1080 >"): the sizes the screen
 * offers (Screen.resolutions, each size once, smallest first), of which one is selected.
 * OnSelectionChanged (its arrows) moves the selection, wrapping around, and tells OnValueChanged;
 * SelectCurrentScreenResolution selects the screen's current size without telling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class UI_PauseMenu_ResOptions : MonoBehaviour
{
    public TextMeshProUGUI text;

    public List<Vector2Int> options = new List<Vector2Int>();
    private int currentIndex;

    public UnityEvent OnValueChanged;

    public void PopulateList()
    {
        options.Clear();
        Resolution[] resolutions = Screen.resolutions;
        for (int i = 0; i < resolutions.Length; i++)
        {
            Vector2Int size = new Vector2Int(resolutions[i].width, resolutions[i].height);
            if (!options.Contains(size))
            {
                options.Add(size);
            }
        }
        options.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
        currentIndex = Mathf.Clamp(currentIndex, 0, Mathf.Max(0, options.Count - 1));
    }

    public void SelectCurrentScreenResolution()
    {
        Vector2Int current = new Vector2Int(Screen.width, Screen.height);
        if (!options.Contains(current))
        {
            // A windowed screen may be of a size the list lacks: offer it too.
            options.Add(current);
            options.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
        }
        currentIndex = options.IndexOf(current);
        RefreshValue(false);
    }

    public Vector2Int GetCurrentOption()
    {
        if (options.Count == 0)
        {
            return new Vector2Int(Screen.width, Screen.height);
        }
        return options[currentIndex];
    }

    public void OnSelectionChanged(int dir)
    {
        if (options.Count == 0)
        {
            return;
        }

        currentIndex += dir;

        if (currentIndex < 0)
        {
            currentIndex = options.Count - 1;
        }
        else if (currentIndex >= options.Count)
        {
            currentIndex = 0;
        }

        RefreshValue(true);
    }

    void RefreshValue(bool shouldRefresh)
    {
        if (text)
        {
            Vector2Int size = GetCurrentOption();
            text.text = size.x + " x " + size.y;
        }

        if (shouldRefresh && OnValueChanged != null)
        {
            OnValueChanged.Invoke();
        }
    }
}

/*
 * A yes/no question window of the menus. _Launch shows it with the given text ids, waits until the
 * player answers, stores the answer in lastChoice (0 = yes, 1 = no) and closes it; after no, what was
 * selected before it opened is selected again, if still active.
 * The player answers by clicking a button (its onClick), with the confirm action (36), which presses
 * the selected button (yes when nothing of the popup is selected), or with the back action (37),
 * which answers no. Menus run paused, so the window animates on unscaled time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_PauseMenu_Popup : MonoBehaviour
{
    protected const int Action_UI_Confirm = 36;
    protected const int Action_UI_Back = 37;

    public const int Choice_Yes = 0;
    public const int Choice_No = 1;

    public Canvas selfCanvas;
    public RectTransform rect_window;
    public AutoText_UI autoText_message;
    public AutoText_UI autoText_yes;
    public AutoText_UI autoText_no;
    public Button button_yes;
    public Button button_no;

    public float duration_open = 0.25f;
    public float duration_close = 0.2f;

    public int lastChoice = -1;

    public bool isOpen;
    private bool isWaitingForChoice;

    void Awake()
    {
        if (button_yes)
        {
            button_yes.onClick.AddListener(ChooseYes);
        }
        if (button_no)
        {
            button_no.onClick.AddListener(ChooseNo);
        }
    }

    public void ChooseYes()
    {
        Choose(Choice_Yes);
    }

    public void ChooseNo()
    {
        Choose(Choice_No);
    }

    public void Choose(int choice)
    {
        if (!isWaitingForChoice)
        {
            return;
        }
        lastChoice = choice;
        isWaitingForChoice = false;
    }

    public IEnumerator _Launch(string textID, string yesID, string noID)
    {
        lastChoice = -1;
        isOpen = true;
        GameObject selectedBefore = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;

        if (autoText_message)
        {
            autoText_message.SetTextID(textID);
        }
        if (autoText_yes)
        {
            autoText_yes.SetTextID(yesID);
        }
        if (autoText_no)
        {
            autoText_no.SetTextID(noID);
        }

        yield return _Open();

        if (EventSystem.current && button_yes)
        {
            EventSystem.current.SetSelectedGameObject(button_yes.gameObject);
        }

        isWaitingForChoice = true;
        // Skip the frame the window opened on, so the press that opened it doesn't answer it.
        yield return null;

        Rewired.Player player = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();
        while (isWaitingForChoice)
        {
            if (player.GetButtonDown(Action_UI_Back))
            {
                Choose(Choice_No);
            }
            else if (player.GetButtonDown(Action_UI_Confirm))
            {
                GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
                Choose(button_no && selected == button_no.gameObject ? Choice_No : Choice_Yes);
            }
            else
            {
                yield return null;
            }
        }

        if (EventSystem.current)
        {
            EventSystem.current.SetSelectedGameObject(lastChoice == Choice_No && selectedBefore && selectedBefore.activeInHierarchy ? selectedBefore : null);
        }
        yield return _Close();
    }

    // Shows the window and scales it up; _Close scales it down, hides it and clears isOpen.
    // The controls window opens and closes the same way.
    protected IEnumerator _Open()
    {
        if (selfCanvas)
        {
            selfCanvas.enabled = true;
        }

        for (float t = 0; t < duration_open; t += Time.unscaledDeltaTime)
        {
            SetWindowScale(EasingFunction.EaseOutBack(0f, 1f, t / duration_open));
            yield return null;
        }
        SetWindowScale(1f);
    }

    protected IEnumerator _Close()
    {
        for (float t = 0; t < duration_close; t += Time.unscaledDeltaTime)
        {
            SetWindowScale(EasingFunction.EaseInBack(1f, 0f, t / duration_close));
            yield return null;
        }
        SetWindowScale(0f);

        if (selfCanvas)
        {
            selfCanvas.enabled = false;
        }
        isOpen = false;
    }

    private void SetWindowScale(float scale)
    {
        if (rect_window)
        {
            rect_window.localScale = Vector3.one * scale;
        }
    }
}

/*
 * The window of the pause menu that shows the controls. _Launch opens it, waits until the player
 * closes it (the confirm (36) or back (37) action, or the close button's onClick) and closes it.
 * Menus run paused, so the window animates on unscaled time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UI_PauseMenu_ControlsPopup : MonoBehaviour
{
    const int Action_UI_Confirm = 36;
    const int Action_UI_Back = 37;

    public Canvas selfCanvas;
    public RectTransform rect_window;
    public Button button_close;

    public float duration_open = 0.25f;
    public float duration_close = 0.2f;

    public bool isOpen;
    private bool shouldClose;

    void Awake()
    {
        if (button_close)
        {
            button_close.onClick.AddListener(Close);
        }
    }

    public void Close()
    {
        shouldClose = true;
    }

    public IEnumerator _Launch()
    {
        isOpen = true;
        shouldClose = false;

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

        // Skip the frame the window opened on, so the press that opened it doesn't close it.
        shouldClose = false;
        yield return null;

        Rewired.Player player = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();
        while (!shouldClose && !player.GetButtonDown(Action_UI_Back) && !player.GetButtonDown(Action_UI_Confirm))
        {
            yield return null;
        }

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

/*
 * The window of the pause menu that shows the controls. _Launch opens it, waits until the player
 * closes it (the confirm (36) or back (37) action, or the close button's onClick) and closes it.
 * It opens and closes like the yes/no popup, whose window, canvas and durations it shares.
 */
using System.Collections;
using UnityEngine.UI;

public class UI_PauseMenu_ControlsPopup : UI_PauseMenu_Popup
{
    public Button button_close;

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
        yield return _Open();

        // Skip the frame the window opened on, so the press that opened it doesn't close it.
        shouldClose = false;
        yield return null;

        Rewired.Player player = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();
        while (!shouldClose && !player.GetButtonDown(Action_UI_Back) && !player.GetButtonDown(Action_UI_Confirm))
        {
            yield return null;
        }
        yield return _Close();
    }
}

/*
 * Shows a message window that stops game time, with a description and an optional title, and waits
 * for one player's button to close it. Each Open overload points the text components at a normal
 * or static dialogue sheet, refreshes them for the current language, shows or hides the title and
 * separator, and then calls CommonOpen. CommonOpen sets time scale to 0 and counts the window in
 * GameManager.OpenedMenu. Update first plays a short elastic tilt and only then listens for
 * DesiredInput. CloseIt undoes CommonOpen's counter and time scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class InformativeWindow : MonoBehaviour
{
    public RectTransform selfRect;
    public GameObject selfGameObject;

    public AutoText_UI Text_Title, Text_Description;

    public GameObject TitleGameObject;
    public GameObject SeparatorGameObject;

    private bool isShaking;
    private float ShakeCurrentTime;
    private float ShakeDuration = .3f;
    private float maxShake = 45;

    public InputStruct DesiredInput;
    public int PlayerID;

    /// <summary>
    /// Title and description read from the same sheet; the two-argument overloads hide the title
    /// and separator instead of filling them.
    /// </summary>
    public void Open(string TitleID, string DescriptionID, dialogueSO dialogueSheet)
    {
        Text_Title.TextID = TitleID;
        // The sheet type must match the field being filled: NORMAL pairs with dialSheet, STATIC
        // with staticDialSheet.
        Text_Title.dialogueSheetType = AutoText_UI.DialSheetType.NORMAL;
        Text_Title.dialSheet = dialogueSheet;
        Text_Title.PlayerID = PlayerID;
        Text_Title.RefreshText(PlayerID, GameManager.CurrentLanguage);

        Text_Description.TextID = DescriptionID;
        Text_Description.dialogueSheetType = AutoText_UI.DialSheetType.NORMAL;
        Text_Description.dialSheet = dialogueSheet;
        Text_Description.PlayerID = PlayerID;
        Text_Description.RefreshText(PlayerID, GameManager.CurrentLanguage);

        TitleGameObject.SetActive(true);
        SeparatorGameObject.SetActive(true);

        CommonOpen();
    }

    public void Open(string TitleID, string DescriptionID, staticDialSO dialogueSheet)
    {
        Text_Title.TextID = TitleID;
        Text_Title.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        Text_Title.staticDialSheet = dialogueSheet;
        Text_Title.PlayerID = PlayerID;
        Text_Title.RefreshText(PlayerID, GameManager.CurrentLanguage);

        Text_Description.TextID = DescriptionID;
        Text_Description.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        Text_Description.staticDialSheet = dialogueSheet;
        Text_Description.PlayerID = PlayerID;
        Text_Description.RefreshText(PlayerID, GameManager.CurrentLanguage);

        TitleGameObject.SetActive(true);
        SeparatorGameObject.SetActive(true);

        CommonOpen();
    }

    public void Open(string DescriptionID, dialogueSO dialogueSheet)
    {
        Text_Description.TextID = DescriptionID;
        Text_Description.dialogueSheetType = AutoText_UI.DialSheetType.NORMAL;
        Text_Description.dialSheet = dialogueSheet;
        Text_Description.PlayerID = PlayerID;
        Text_Description.RefreshText(PlayerID, GameManager.CurrentLanguage);

        TitleGameObject.SetActive(false);
        SeparatorGameObject.SetActive(false);

        CommonOpen();
    }

    public void Open(string DescriptionID, staticDialSO dialogueSheet)
    {
        Text_Description.TextID = DescriptionID;
        Text_Description.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        Text_Description.staticDialSheet = dialogueSheet;
        Text_Description.PlayerID = PlayerID;
        Text_Description.RefreshText(PlayerID, GameManager.CurrentLanguage);

        TitleGameObject.SetActive(false);
        SeparatorGameObject.SetActive(false);

        CommonOpen();
    }


    public void CommonOpen()
    {
        selfGameObject.SetActive(true);
        isShaking = true;
        ShakeCurrentTime = 0;
        // Game time stops while the window is open, so the shake below runs on unscaled time in
        // order to still play.
        Time.timeScale = 0;
        // Opening a window that is already open does not increase the counter again; only the
        // first open adds one, which matches the single decrement in CloseIt.
        if (!this.enabled)
        {
            this.enabled = true;
            GameManager.OpenedMenu++;
        }
    }

    private void Update()
    {
        if (isShaking)
            UpdateShake();
        else
        {
            // Input is ignored while shaking, so the window cannot be closed during its first 0.3
            // s.
            if (DesiredInput.GetButtonDown(PlayerID))
                CloseIt();
        }
    }

    private void UpdateShake()
    {
        // Progress 0 to 1 over ShakeDuration; when it reaches 1 the shake ends and Update starts
        // checking input on the next frame.
        var timeAlpha = ShakeCurrentTime / ShakeDuration;
        if (timeAlpha >= 1)
        {
            timeAlpha = 1f;
            isShaking = false;
        }
        else
        {
            ShakeCurrentTime += Time.unscaledDeltaTime;
        }

        // The elastic ease runs from 1 to 0, so the window starts tilted -25 degrees around z and
        // wobbles back to 0; at progress 0 the angle is exactly -25.
        selfRect.localEulerAngles = Vector3.forward * (-25f * EasingFunction.EaseOutElastic(1f, 0f, timeAlpha));
    }

    private void CloseIt()
    {
        this.enabled = false;
        GameManager.OpenedMenu--;
        selfGameObject.SetActive(false);
        // Always sets normal speed 1, whatever the time scale was before opening.
        Time.timeScale = 1;
    }
}

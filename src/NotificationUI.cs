/*
 * Animates a notification panel. Launch resets it off screen, and Update then steps a four-state
 * machine: over 0.5 seconds it grows the background and slides the title in from the left and the
 * description in from the right, holds for 3.5 seconds, reverses over 0.5 seconds, then hides the
 * graphics and disables the component. SetText fills the title and body through their AutoText_UI
 * components from either a normal or a static dialogue sheet. Launch sizes the background from the
 * labels' preferred heights at that moment, so later text changes do not resize it. Timing uses
 * Time.deltaTime, so a zero time scale freezes the animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class NotificationUI : MonoBehaviour
{
    public Image img_background;
    public RectTransform rect_background, rect_title, rect_description;
    public TextMeshProUGUI le_title, le_description;
    float currentTime;
    /// <summary>
    /// These are working copies of the anchored positions. Only x changes, and the whole vector is
    /// written back each frame because anchoredPosition returns a copy.
    /// </summary>
    Vector2 rectTitlePos, rectDescriptionPos;
    public AutoText_UI autoTitle, autoText;

    bool withTitle;
    public float heightPadding = 10.0f;
    /// <summary>
    /// A zero Y scale collapses the background vertically while keeping its width.
    /// </summary>
    static Vector3 hiddenScale = new Vector3(1f, 0f, 1f), showScale = new Vector3(1f, 1f, 1f);

    enum UpdateState
    {
        SHOWING,
        PAUSING,
        HIDING,
        RESTING
    }
    /// <summary>
    /// In RESTING the component is disabled, so Update stops running until Launch sets SHOWING and
    /// re-enables it.
    /// </summary>
    UpdateState currentState = UpdateState.RESTING;

    float pauseDuration = 3.5f;

    [Button(ButtonSizes.Medium)]
    public void Launch()
    {
        // The title starts one width left of its anchor and the description one width right, so a
        // 200-wide title begins at x = -200 and eases to 0.
        rectTitlePos = rect_title.anchoredPosition = new Vector2(-rect_title.sizeDelta.x, 0f);
        rectDescriptionPos = rect_description.anchoredPosition = new Vector2(rect_description.sizeDelta.x, 0f);
        // The background height is both labels' preferred heights plus padding, for example 30 +
        // 50 + 10 = 100.
        rect_background.sizeDelta = new Vector2(rect_background.sizeDelta.x, le_title.preferredHeight + le_description.preferredHeight + heightPadding);
        rect_background.localScale = hiddenScale;
        img_background.enabled = true;
        le_title.enabled = le_description.enabled = true;

        currentState = UpdateState.SHOWING;
        enabled = true;
        // Calling Launch mid-animation restarts from SHOWING with the clock and positions reset.
        currentTime = 0;
    }

    void Update()
    {
        switch (currentState)
        {
            // Any unlisted state is treated as SHOWING.
            default:
            case UpdateState.SHOWING:
                // The fraction is computed before time advances, so the first frame shows the
                // hidden pose. At 60 fps it reaches 1 after 30 frames, where it is clamped so the
                // final pose is exact.
                float value = currentTime / 0.5f;
                if (value >= 1f)
                {
                    value = 1f;
                    currentState = UpdateState.PAUSING;
                    currentTime = 0;
                }
                else
                {
                    currentTime += Time.deltaTime;
                }
                // LerpUnclamped passes eased values beyond 0..1 through to the scale and positions
                // instead of clipping them.
                rect_background.localScale = Vector3.LerpUnclamped(hiddenScale, showScale, EasingFunction.EaseOutBack(0.0f, 1.0f, value));
                rectTitlePos.x = Mathf.LerpUnclamped(-rect_title.sizeDelta.x, 0, EasingFunction.EaseOutQuart(0.0f, 1.0f, value));
                rectDescriptionPos.x = Mathf.LerpUnclamped(rect_description.sizeDelta.x, 0, EasingFunction.EaseOutQuart(0.0f, 1.0f, value));
                rect_title.anchoredPosition = rectTitlePos;
                rect_description.anchoredPosition = rectDescriptionPos;
                break;
            case UpdateState.PAUSING:
                if (currentTime >= pauseDuration)
                {
                    currentTime = 0;
                    currentState = UpdateState.HIDING;
                }
                else
                {
                    currentTime += Time.deltaTime;
                }
                break;
            case UpdateState.HIDING:
                value = currentTime / 0.5f;
                if (value >= 1f)
                {
                    value = 1f;
                    currentState = UpdateState.RESTING;
                    currentTime = 0;
                }
                else
                {
                    currentTime += Time.deltaTime;
                }
                rect_background.localScale = Vector3.LerpUnclamped(showScale, hiddenScale, EasingFunction.EaseInBack(0.0f, 1.0f, value));
                // The exits mirror the entries: the title leaves to the right (0 to +width) and
                // the description leaves to the left.
                rectTitlePos.x = Mathf.LerpUnclamped(0f, rect_title.sizeDelta.x, EasingFunction.EaseInQuart(0.0f, 1.0f, value));
                rectDescriptionPos.x = Mathf.LerpUnclamped(0f, -rect_description.sizeDelta.x, EasingFunction.EaseInQuart(0.0f, 1.0f, value));
                rect_title.anchoredPosition = rectTitlePos;
                rect_description.anchoredPosition = rectDescriptionPos;
                break;
            case UpdateState.RESTING:
                img_background.enabled = false;
                le_title.enabled = le_description.enabled = false;
                enabled = false;
                break;
        }
    }

    /// <summary>
    /// With a title, the three-argument overloads fill both labels. A DIALOGUE sheet type selects
    /// the dialogueSO sheet, and any other type selects the static sheet.
    /// </summary>
    public void SetText(NotificationsManager.NotificationMessage notifMessage)
    {
        if (notifMessage.WithTitle)
        {
            if (notifMessage.DialSheetType == NotificationsManager.DialogueSheetType.DIALOGUE)
                SetText(notifMessage.TitleID, notifMessage.TextID, notifMessage.DialogueSheet);
                
            else
                SetText(notifMessage.TitleID, notifMessage.TextID, notifMessage.StaticDialogueSheet);
        }
        else
        {
            if (notifMessage.DialSheetType == NotificationsManager.DialogueSheetType.DIALOGUE)
                SetText(notifMessage.TextID, notifMessage.DialogueSheet);
            else
                SetText(notifMessage.TextID, notifMessage.StaticDialogueSheet);

        }
    }

    public void SetText(string textID, staticDialSO dialogueSheet)
    {
        // The title-less overloads disable and deactivate the title, and the titled overloads turn
        // it back on.
        autoTitle.text.enabled = false;
        autoTitle.gameObject.SetActive(false);
        autoText.TextID = textID;
        autoText.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        autoText.staticDialSheet = dialogueSheet;
        // The body is re-resolved with its own PlayerID and the current language.
        autoText.RefreshText(autoText.PlayerID, GameManager.CurrentLanguage);
        Refresh();
    }

    public void SetText(string textID, dialogueSO dialogueSheet)
    {
        autoTitle.text.enabled = false;
        autoTitle.gameObject.SetActive(false);
        autoText.TextID = textID;
        autoText.dialogueSheetType = AutoText_UI.DialSheetType.NORMAL;
        autoText.dialSheet = dialogueSheet;
        autoText.RefreshText(autoText.PlayerID, GameManager.CurrentLanguage);
        Refresh();
    }

    public void SetText(string TitleID, string TextID, staticDialSO dialogueSheet)
    {
        autoTitle.text.enabled = true;
        autoTitle.gameObject.SetActive(true);
        // Title and body read from the same sheet.
        autoTitle.TextID = TitleID;
        autoTitle.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        autoTitle.staticDialSheet = dialogueSheet;
        autoTitle.RefreshText(autoTitle.PlayerID, GameManager.CurrentLanguage);


        autoText.TextID = TextID;
        autoText.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        autoText.staticDialSheet = dialogueSheet;
        autoText.RefreshText(autoText.PlayerID, GameManager.CurrentLanguage);
        Refresh();
    }

    public void SetText(string TitleID, string TextID, dialogueSO dialogueSheet)
    {
        autoTitle.text.enabled = true;
        autoTitle.gameObject.SetActive(true);
        autoTitle.TextID = TitleID;
        autoTitle.dialogueSheetType = AutoText_UI.DialSheetType.NORMAL;
        autoTitle.dialSheet = dialogueSheet;
        autoTitle.RefreshText(autoTitle.PlayerID, GameManager.CurrentLanguage);


        autoText.TextID = TextID;
        autoText.dialogueSheetType = AutoText_UI.DialSheetType.NORMAL;
        autoText.dialSheet = dialogueSheet;
        autoText.RefreshText(autoText.PlayerID, GameManager.CurrentLanguage);
        Refresh();
    }
    public void Refresh()
    {
        
    }


}

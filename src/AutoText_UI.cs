/*
 * Fills a UI TextMeshProUGUI with a localized line by TextID, following the same flow as AutoText:
 * setup runs once, languages and the controller are subscribed to per the flags, refreshes while
 * inactive are deferred to OnEnable, and "%" is replaced by the player's code for lines that carry
 * a sprite. It can also remap languages: when shouldOverrideLanguages is set, the first overrides
 * entry whose original matches the requested language swaps in its displayed language. That
 * language then chooses both the dialogue row and the static segment, and SetFont runs the same
 * lookup for the font.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

public class AutoText_UI : MonoBehaviour
{
    public TextMeshProUGUI text;
    public enum DialSheetType
    {
        NORMAL = 0,
        STATIC = 1
    }
    [EnumToggleButtons]
    public DialSheetType dialogueSheetType;
    [ShowIf("dialogueSheetType", DialSheetType.STATIC)]
    public staticDialSO staticDialSheet;
    [ShowIf("dialogueSheetType", DialSheetType.NORMAL)]
    public dialogueSO dialSheet;

    [Title("Settings")]
    public string TextID;
    public int PlayerID;

    public bool ChangeWithLanguage = true;
    public bool ChangeWithController;

    private DialLine line;
    private staticDialSegment staticLine;

    [Title("Fonts"), Required]
    public FontSettingsSO fontSettings;

    StringFast cleanLine = new StringFast(32);

    private float fontDefaultSize = 36;
    private const string PercentChar = "%";

    [Space]
    public bool shouldOverrideLanguages;
    /// <summary>
    /// One remapping entry; entries are searched in array order and the first match wins.
    /// </summary>
    [System.Serializable]
    public class OverridableLanguages
    {
        public languageEnum original;
        public languageEnum displayed;
    }
    [ShowIf("shouldOverrideLanguages")]
    public OverridableLanguages[] overrides;

    private bool hasBeenSetup;

    public void SetTextID(string ID)
    {
        TextID = ID;
        RefreshText(PlayerID, Pikuniku.Persistence.Settings.S.Language);
    }

    public void Start()
    {
        OnStart();
    }

    public void OnDestroy()
    {
        if (ChangeWithController)
        {
            PlayerManager.S.Event_OnControllerChanged -= OnControllerChanged;
        }

        if (ChangeWithLanguage)
        {
            GameManager.OnLanguageChanged -= OnLanguageChanged;
        }
    }

    public void OnStart()
    {
        if (hasBeenSetup)
        {
            return;
        }

        hasBeenSetup = true;

        // Records the designer-set size before any font setup, as the base passed to
        // SetupTextComponent.
        fontDefaultSize = text.fontSize;
        RefreshText(PlayerID, Pikuniku.Persistence.Settings.S.Language);

        if (ChangeWithController)
        {
            PlayerManager.S.Event_OnControllerChanged += OnControllerChanged;
        }

        if (ChangeWithLanguage)
        {
            GameManager.OnLanguageChanged += OnLanguageChanged;
        }
    }

    private void OnControllerChanged(int PlayerID)
    {
        RefreshText(this.PlayerID, Pikuniku.Persistence.Settings.S.Language);
    }

    private void OnLanguageChanged(languageEnum newLanguage)
    {
        RefreshText(PlayerID, newLanguage);
    }

    public void RefreshText(int PlayerID, languageEnum newLanguage)
    {
        if (!hasBeenSetup)
        {
            OnStart();
        }

        this.PlayerID = PlayerID;

        // An inactive component only flags the refresh; OnEnable calls RefreshText again with the
        // then-current language.
        if (!isActiveAndEnabled)
        {
            ShouldUpdateWhenEnabled = true;
            return;
        }

        if(string.IsNullOrEmpty(TextID))
        {
            return;
        }

        if (shouldOverrideLanguages)
        {
            // With an entry mapping one language to another, a request for the first makes the
            // text load the second language; a language without an entry passes through unchanged.
            for (int i = 0; i < overrides.Length; i++)
            {
                if (overrides[i].original != newLanguage) continue;

                newLanguage = overrides[i].displayed;
                break;
            }
        }

        SetFont(newLanguage);
        cleanLine.Clear();

        if (dialogueSheetType == DialSheetType.NORMAL)
        {
            // Unlike AutoText, the row is read in the possibly remapped newLanguage; only the
            // first line of that row is shown.
            line = dialSheet.list[TextID].GetRow().GetLocalDial(newLanguage).LINES[0];
            cleanLine.Append(line.cleanLine);

            if(line.hasSprite)
            {
                // Only the "%" marker is replaced, using the code the player returns for this
                // line's spriteID.
                cleanLine = cleanLine.Replace(PercentChar,PlayerManager.S.GetPlayer(PlayerID).GetCode(line.spriteID));
            }
        }
        else
        {
            staticLine = staticDialSheet.list.ContainsKey(TextID) ? staticDialSheet.list[TextID] : null;

            if(staticLine != null)
            {
                // The static segment array is indexed by the remapped language's enum value.
                cleanLine.Append(staticLine.segment[(int)newLanguage]);

                if (staticLine.hasSprite)
                {
                    cleanLine = cleanLine.Replace(PercentChar, PlayerManager.S.GetPlayer(PlayerID).GetCode(staticLine.spriteInput));
                }
            }
        }

        // A missing static ID leaves the cleared buffer, so the text becomes empty.
        text.SetText(cleanLine.ToString());
    }

    public void SetFont(languageEnum newLanguage)
    {
        // The table is applied here as well, so calls to SetFont from outside RefreshText are
        // remapped too.
        if (shouldOverrideLanguages)
        {
            for (int i = 0; i < overrides.Length; i++)
            {
                if (overrides[i].original != newLanguage) continue;

                newLanguage = overrides[i].displayed;
                break;
            }
        }

        fontSettings.SetupTextComponent(text, fontDefaultSize, newLanguage);
    }

    private bool ShouldUpdateWhenEnabled;

    private void OnEnable()
    {
        if (ShouldUpdateWhenEnabled)
        {
            // The deferred refresh reads GameManager.CurrentLanguage as it stands when the object
            // is enabled again.
            RefreshText(PlayerID, GameManager.CurrentLanguage);
            ShouldUpdateWhenEnabled = false;
        }
    }
}

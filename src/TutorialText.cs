/*
 * Shows a localized tutorial line that fades in while at least one Piku is inside its trigger and
 * fades out once all have left. The text is looked up by TextID in a dialogue or static sheet,
 * with a percent sign replaced by the player's input code, and is rebuilt on controller or
 * language changes. Update fades the alpha and switches itself off once the target is reached.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using TMPro;

[SelectionBase]
public class TutorialText : MonoBehaviour {

    public TextMeshPro text;
    
    public enum DialSheetType {NORMAL, STATIC}
    [EnumToggleButtons] public DialSheetType dialogueSheetType;

    [ShowIf("dialogueSheetType", DialSheetType.STATIC, true)]
    public staticDialSO staticDialSheet;
    [ShowIf("dialogueSheetType", DialSheetType.NORMAL, true)]
    public dialogueSO dialSheet;
    
    [Title("Settings", null, TitleAlignments.Left, true, true)]
    public string TextID;
    public bool ChangeWithLanguage = true;
    public int PlayerID;
    public bool ChangeWithController;

    private DialLine line;
    private staticDialSegment staticLine;

    [Title("Fonts", null, TitleAlignments.Left, true, true)]
    [Required]
    public FontSettingsSO fontSettings;
    
    [Space]
    [ReadOnly]
    public bool isVisible; //Internal Setting

    private StringFast cleanLine = new StringFast(32);
    private float fontDefaultSize = 36f;

    private const string PercentChar = "%"; //Use this to find sprite references

    //IsVisible Items
    public float speed = 20f;
    [Space]
    private int pikuCount; //Count how many piku in the zone
    private float CurrentAlpha;
    private float DesiredAlpha;
    private bool FirstTimeSetup = true;

    public void Start() {

        // The inspector value of isVisible decides whether the label starts shown or hidden, with
        // no fade.
        if(!isVisible) CurrentAlpha = 0f;
        else CurrentAlpha = 1f;

        OnStart();

        text.alpha = DesiredAlpha = CurrentAlpha;

    }

    public void OnStart() {

        // Cached before SetFont runs so each language's font setup scales from the label's
        // authored size.
        fontDefaultSize = text.fontSize;

        RefreshText(PlayerID, GameManager.CurrentLanguage);

        // OnDestroy removes these handlers under the same flags, so the flags must not change
        // while the object lives.
        if(ChangeWithController) PlayerManager.S.Event_OnControllerChanged += OnControllerChanged;
        if(ChangeWithLanguage) GameManager.OnLanguageChanged += OnLanguageChanged;

    }

    public void OnDestroy() {

        if(ChangeWithController) PlayerManager.S.Event_OnControllerChanged -= OnControllerChanged;
        if(ChangeWithLanguage) GameManager.OnLanguageChanged -= OnLanguageChanged;

    }

    void OnControllerChanged(int PlayerID) {

        if(PlayerID != this.PlayerID) return;
        RefreshText(PlayerID, GameManager.CurrentLanguage);

    }

    void OnLanguageChanged(languageEnum newLanguage) {

        RefreshText(this.PlayerID, newLanguage);

    }

    public void RefreshText(int PlayerID, languageEnum newLanguage) {

        this.PlayerID = PlayerID;
        // Without a TextID nothing is looked up, but the player ID is still stored.
        if(string.IsNullOrEmpty(TextID)) return;

        SetFont(newLanguage);
        cleanLine.Clear();

        if(dialogueSheetType == DialSheetType.NORMAL) {
            // A normal sheet uses only the first line of the localized dialogue entry.
            line = dialSheet.list[TextID].GetRow().GetLocalDial(newLanguage).LINES[0];
            cleanLine.Append(line.cleanLine);
            // The percent sign marks where the player's input sprite code is inserted.
            if(line.hasSprite) cleanLine = cleanLine.Replace(PercentChar, PlayerManager.S.GetPlayer(this.PlayerID).GetCode(line.spriteID));
        } else {
            staticLine = staticDialSheet.list[TextID];
            // Static segments are indexed by the language enum's integer value.
            cleanLine.Append(staticLine.segment[(int)newLanguage]);
            if(staticLine.hasSprite) cleanLine = cleanLine.Replace(PercentChar, PlayerManager.S.GetPlayer(PlayerID).GetCode(staticLine.spriteInput));
        }
        text.SetText(cleanLine.ToString());

        // Rebuilds the text mesh now rather than at the next render.
        text.ForceMeshUpdate();
        
    }

    public void SetFont(languageEnum newLanguage) {
        fontSettings.SetupTextComponent(text, fontDefaultSize, newLanguage);
    }

    public void OnTriggerEnter2D(Collider2D hit) {

        if(Collider2DExtension.IsPiku(hit)) pikuCount++;

        // Only the first Piku to enter refreshes and fades in the text; later arrivals only raise
        // the count.
        if(pikuCount == 1) { //One of the Piku entered the trigger

            // Refreshed on first entry or when the last asked Piku belongs to another player, so
            // the input codes match that player.
            if(FirstTimeSetup || PlayerID != LevelSpecific.S.lastAskedPiku.PlayerID) {
                FirstTimeSetup = false;
                PlayerID = LevelSpecific.S.lastAskedPiku.PlayerID;
                RefreshText(PlayerID, GameManager.CurrentLanguage);
            }
            
            isVisible = true;
            Appear();
        }

    }

    public void OnTriggerExit2D(Collider2D hit) {

        if(Collider2DExtension.IsPiku(hit)) pikuCount--;

        // Clamped at 0 so the count cannot go negative.
        if(pikuCount <= 0) {
            pikuCount = 0;
            isVisible = false;
            Disappear();
        }

    }

    public void Update() {

        if(CurrentAlpha == DesiredAlpha) {
            enabled = false;
            return;
        }

        // speed is alpha per second; at 20, a full fade takes 0.05 s.
        CurrentAlpha = Mathf.MoveTowards(CurrentAlpha, DesiredAlpha, Time.deltaTime * speed);

        text.alpha = CurrentAlpha;

    }

    public void Appear() {
        DesiredAlpha = 1f;
        enabled = true;
    }

    public void Disappear() {
        DesiredAlpha = 0f;
        enabled = true;
    }

}

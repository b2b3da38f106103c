/*
 * Builds an AutoText sign that reads a static sheet of two ids, each with English and French text,
 * and checks the text and font size it shows. GameManager.OnLanguageChanged is set to null first,
 * so only the label made here is subscribed during a test. The tests cover SetTextID, language
 * switches, an id set while the sign is hidden, and an unknown id.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class StoryLabelTests : EngineTest
{
    static AutoText Label(out staticDialSO sheet)
    {
        GameManager.OnLanguageChanged = null;
        Pikuniku.Persistence.Settings.S.Language = languageEnum.EN;
        sheet = ScriptableObject.CreateInstance<staticDialSO>();
        sheet.list["x"] = new staticDialSegment(new[] { "Jump", "Sauter" }, false, InputWorld.Action);
        sheet.list["y"] = new staticDialSegment(new[] { "Kick", "Frapper" }, false, InputWorld.Action);
        var go = new GameObject("Sign");
        go.SetActive(false);
        AutoText label = go.AddComponent<AutoText>();
        label.text = go.AddComponent<TextMeshPro>();
        label.dialogueSheetType = AutoText.DialSheetType.STATIC;
        label.staticDialSheet = sheet;
        label.fontSettings = ScriptableObject.CreateInstance<FontSettingsSO>();
        label.fontSettings.Font_Latin.Font = ScriptableObject.CreateInstance<TMP_FontAsset>();
        // A base size of 40 at 0.5 for Latin fonts gives the shown size of 20.
        label.fontSettings.Font_Latin.PercentageSize = 0.5f;
        label.text.fontSize = 40f;
        go.SetActive(true);
        return label;
    }

    [Fact]
    public void SetTextIdShowsTheSegmentInTheLanguageAndFollowsLanguageChanges()
    {
        AutoText label = Label(out _);
        EngineLoop.Frame();
        label.SetTextID("x");
        Assert.Equal("Jump", label.text.text);
        Assert.Equal(20f, label.text.fontSize);

        // The switch re-renders the current id in French; the language is set back to EN at the
        // end because the setting is shared by later tests.
        GameManager.SwitchLanguage(languageEnum.FR);
        Assert.Equal("Sauter", label.text.text);
        label.SetTextID("y");
        Assert.Equal("Frapper", label.text.text);
        GameManager.SwitchLanguage(languageEnum.EN);
    }

    [Fact]
    public void HiddenLabelRefreshesWhenShownAndUnknownIdKeepsItEmpty()
    {
        AutoText label = Label(out _);
        EngineLoop.Frame();
        label.gameObject.SetActive(false);
        // While the sign is inactive SetTextID leaves the text alone, and the id shows once the
        // sign is activated.
        label.SetTextID("x");
        Assert.NotEqual("Jump", label.text.text);
        label.gameObject.SetActive(true);
        Assert.Equal("Jump", label.text.text);

        // An id missing from the sheet empties the text rather than keeping the old one.
        label.SetTextID("missing");
        Assert.Equal(string.Empty, label.text.text);
    }
}

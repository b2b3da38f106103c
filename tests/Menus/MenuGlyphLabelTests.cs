/*
 * Tests that AutoText labels and TutorialText signs replace the percent sign with the player's
 * input glyph when a line is flagged as having a sprite. KeyboardPlayer puts player 0 on the
 * keyboard with Action bound to E, and maps E to sprite 7 of an 8-sprite sheet named Keys. The
 * expected tag is therefore the sheet name with index 7. The same text under an unflagged id keeps
 * its percent sign.
 */
using Rewired;
using TMPro;
using UnityEngine;
using Xunit;

// A "%" in a line that has a sprite becomes the code of the player's input glyph.
public class MenuGlyphLabelTests : EngineTest
{
    // Player 0 on the keyboard, with Action bound to E and E drawn by sprite 7 of the "Keys" sheet.
    static void KeyboardPlayer()
    {
        MenuKit.Rig();
        var mapper = ScriptableObject.CreateInstance<SpriteMapper_Keyboard>();
        mapper.SpriteSheet = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
        mapper.SpriteSheet.name = "Keys";
        for (int i = 0; i < 8; i++)
        {
            mapper.SpriteSheet.spriteInfoList.Add(new TMP_Sprite { id = i, sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero) });
        }
        mapper.ElementIdentifiers = new[] { new SpriteMapper_Keyboard.KeySprite { KeyCodeValue = (int)KeyCode.E, SpriteID = 7 } };
        mapper.OnAfterDeserialize();
        PlayerManager.S.KeyboardMapper = mapper;

        Player input = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();
        input.controllers.hasKeyboard = true;
        Keyboard keyboard = ReInput.controllers.Keyboard;
        var map = new ControllerMap(keyboard.type, keyboard.id);
        map.AddElementMap(new ActionElementMap { actionId = (int)InputWorld.Action, elementIdentifierId = 0, keyboardKeyCode = KeyCode.E, axisContribution = Pole.Positive });
        input.controllers.maps.AddMap(keyboard, map);
        EngineLoop.Frame();
    }

    [Fact]
    public void LabelAndTutorialSignPutTheInputGlyphInPlaceOfThePercent()
    {
        // The language event is static, so it is cleared and English is set so that listeners or a
        // language from earlier tests do not change the labels.
        GameManager.OnLanguageChanged = null;
        Pikuniku.Persistence.Settings.S.Language = languageEnum.EN;
        KeyboardPlayer();
        staticDialSO sheet = MenuKit.Sheet("plain", "Press % to talk");
        // tip copies plain's segments and flags them as having a sprite for InputWorld.Action; the
        // clone keeps the two ids from sharing one array.
        sheet.list["tip"] = new staticDialSegment((string[])sheet.list["plain"].segment.Clone(), true, InputWorld.Action);
        const string withGlyph = "Press <sprite=\"Keys\" index=7> to talk";

        AutoText label = MenuKit.Label(sheet);
        EngineLoop.Frame();
        label.SetTextID("tip");
        Assert.Equal(withGlyph, label.text.text);
        // Switching back to plain brings the percent sign back, so the glyph follows the line's
        // flag and is not left on the label.
        label.SetTextID("plain");
        Assert.Equal("Press % to talk", label.text.text);

        // A tutorial sign fills its line in when Piku walks into it, and fades in.
        Piku piku = PikuIdentity();
        var go = new GameObject("Sign");
        // The sign is configured while inactive, so it starts with every field set once it is
        // activated.
        go.SetActive(false);
        var sign = go.AddComponent<TutorialText>();
        sign.text = go.AddComponent<TextMeshPro>();
        sign.dialogueSheetType = TutorialText.DialSheetType.STATIC;
        sign.staticDialSheet = sheet;
        sign.fontSettings = MenuKit.Fonts();
        go.SetActive(true);
        EngineLoop.Frame();
        // Before Piku enters, the sign is fully transparent.
        Assert.Equal(0f, sign.text.alpha);

        // TextID is set before the trigger, so it is tip's line that is filled in when Piku
        // enters.
        sign.TextID = "tip";
        go.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(withGlyph, sign.text.text);
        // The fade to full alpha is expected to finish within 0.1 s.
        EngineLoop.Run(0.1f);
        Assert.Equal(1f, sign.text.alpha);
    }
}

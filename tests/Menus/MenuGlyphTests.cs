/*
 * Tests how a player's bindings become glyph sprites and TextMeshPro sprite tags. Sheet makes a
 * named sprite sheet, Bind adds one action-to-element map for a controller, and Keyboard builds a
 * mapper where E is sprite 7 and Q is sprite 2 but marked not allowed. The first test shows that a
 * mapped key gives a tag with the sheet name and index, a bound key that is unmapped or disallowed
 * gives "(Missing sprite)" and a null sprite, and an unbound action gives an empty string. The
 * second shows tooltips and glyph images moving to the joystick sheet once the player's pad
 * becomes the active controller.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuGlyphTests : EngineTest
{
    static Sprite Glyph()
    {
        return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
    }

    static TMP_SpriteAsset Sheet(string name, int sprites)
    {
        var sheet = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
        sheet.name = name;
        for (int i = 0; i < sprites; i++)
        {
            sheet.spriteInfoList.Add(new TMP_Sprite { id = i, sprite = Glyph() });
        }
        return sheet;
    }

    /// <summary>
    /// Each call makes a fresh ControllerMap, so every binding is added as a separate map on the
    /// controller.
    /// </summary>
    static ActionElementMap Bind(Player player, Controller controller, int action, int element, KeyCode key = KeyCode.None)
    {
        var map = new ControllerMap(controller.type, controller.id);
        var element_ = new ActionElementMap { actionId = action, elementIdentifierId = element, keyboardKeyCode = key, axisContribution = Pole.Positive };
        map.AddElementMap(element_);
        player.controllers.maps.AddMap(controller, map);
        return element_;
    }

    static SpriteMapper_Keyboard Keyboard()
    {
        var mapper = ScriptableObject.CreateInstance<SpriteMapper_Keyboard>();
        mapper.SpriteSheet = Sheet("Keys", 10);
        mapper.ElementIdentifiers = new[]
        {
            new SpriteMapper_Keyboard.KeySprite { KeyCodeValue = (int)KeyCode.E, SpriteID = 7 },
            new SpriteMapper_Keyboard.KeySprite { KeyCodeValue = (int)KeyCode.Q, SpriteID = 2, isAllowed = false }
        };
        mapper.OnAfterDeserialize();
        return mapper;
    }

    [Fact]
    public void AKeyboardBindingBecomesASpriteTagAndAnUnknownKeyIsMissing()
    {
        MenuKit.Rig();
        PlayerManager.S.KeyboardMapper = Keyboard();
        Player input = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();
        input.controllers.hasKeyboard = true;
        Keyboard keyboard = ReInput.controllers.Keyboard;
        Bind(input, keyboard, (int)InputWorld.Action, 0, KeyCode.E);
        Bind(input, keyboard, (int)InputWorld.Jump, 1, KeyCode.Space);
        // Q is in the mapper but has isAllowed false, so it is expected to read as missing, like
        // the unmapped Space.
        Bind(input, keyboard, (int)InputWorld.Roll, 2, KeyCode.Q);
        EngineLoop.Frame();

        var player = PlayerManager.S.GetPlayer(0);
        Assert.Same(keyboard, player.ActiveController);
        Assert.Equal("<sprite=\"Keys\" index=7>", player.GetCode(InputWorld.Action));
        Assert.Same(PlayerManager.S.KeyboardMapper.SpriteSheet.spriteInfoList[7].sprite, player.GetInputSprite(InputWorld.Action));
        Assert.Equal("(Missing sprite)", player.GetCode(InputWorld.Jump));
        Assert.Equal("(Missing sprite)", player.GetCode(InputWorld.Roll));
        Assert.Null(player.GetInputSprite(InputWorld.Jump));
        // Dialogue has no binding at all, which gives an empty string instead of the
        // missing-sprite text.
        Assert.Equal(string.Empty, player.GetCode(InputWorld.Dialogue));
    }

    [Fact]
    public void TooltipsFollowThePlayersControllerToTheJoystickSheet()
    {
        MenuKit.Rig();
        PlayerManager.S.KeyboardMapper = Keyboard();
        var pads = ScriptableObject.CreateInstance<SpriteMapper_Joystick>();
        pads.SpriteSheet = Sheet("Pad", 4);
        // Pad element 1 uses sprite 3, so pad Action (element 1) is expected to show it; pad Jump
        // is element 5, which has no entry.
        pads.ElementIdentifiers = new[] { new SpriteMapper_Joystick.KeySprite(), new SpriteMapper_Joystick.KeySprite { SpriteID = 3 } };
        PlayerManager.S.JoystickMappers = new[] { pads };
        Player input = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();
        input.controllers.hasKeyboard = true;
        Bind(input, ReInput.controllers.Keyboard, (int)InputWorld.Action, 0, KeyCode.E);
        Joystick pad = ReInput.controllers.AddJoystick("Pad");
        input.controllers.AddController(pad, true);
        Bind(input, pad, (int)InputWorld.Action, 1);
        Bind(input, pad, (int)InputWorld.Jump, 5);
        // A one-frame keyboard press makes the keyboard the active controller before the tooltip
        // and glyph are created.
        ReInput.controllers.Keyboard.SetButton(0, true);
        EngineLoop.Frame();
        ReInput.controllers.Keyboard.SetButton(0, false);

        var tooltip = new GameObject("tooltip").AddComponent<AutoTooltip_UI>();
        tooltip.img = tooltip.gameObject.AddComponent<Image>();
        tooltip.input = new InputStruct { Input = InputWorld.Action };
        var glyph = new GameObject("glyph").AddComponent<UI_InputSprite>();
        glyph.img = glyph.gameObject.AddComponent<Image>();
        glyph.input = new InputStruct { Input = InputWorld.Action };
        EngineLoop.Frame();
        Assert.Same(PlayerManager.S.KeyboardMapper.SpriteSheet.spriteInfoList[7].sprite, tooltip.img.sprite);
        // On the keyboard, the tooltip shows the key's glyph while UI_InputSprite is expected to
        // show nothing.
        Assert.Null(glyph.img.sprite);

        // Pressing a pad button makes the pad active, and after the next frame both images are
        // expected to use the pad sheet.
        pad.SetButton(2, true);
        EngineLoop.Frame();
        Assert.Same(pad, PlayerManager.S.GetPlayer(0).ActiveController);
        Assert.Same(pads.SpriteSheet.spriteInfoList[3].sprite, tooltip.img.sprite);
        Assert.Same(pads.SpriteSheet.spriteInfoList[3].sprite, glyph.img.sprite);
        Assert.Equal("<sprite=\"Pad\" index=3>", PlayerManager.S.GetPlayer(0).GetCode(InputWorld.Action));
        Assert.Equal("(Missing sprite)", PlayerManager.S.GetPlayer(0).GetCode(InputWorld.Jump));
    }
}

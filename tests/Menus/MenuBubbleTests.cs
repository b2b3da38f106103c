/*
 * Tests NewUIKeyAction, the on-screen bubble that follows an ActionModule target and shows the
 * input glyph for it. Bubble builds the whole chain the glyph lookup goes through. That chain is a
 * keyboard mapper whose sheet holds the action glyph at index 0 and the dialogue glyph at index 1,
 * Rewired maps binding action 3 to E and action 5 to Return for player 0, and Piku with an
 * orthographic camera at the origin that places the bubble on a 1600×900 canvas. Track is expected
 * to enable the bubble, pick the glyph by target type, and show a price only for BUY targets.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuBubbleTests : EngineTest
{
    static Sprite Glyph()
    {
        return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
    }

    static NewUIKeyAction Bubble(out Sprite actionGlyph, out Sprite dialogueGlyph)
    {
        MenuKit.Rig();
        Level();
        var keys = ScriptableObject.CreateInstance<SpriteMapper_Keyboard>();
        keys.SpriteSheet = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
        actionGlyph = Glyph();
        dialogueGlyph = Glyph();
        keys.SpriteSheet.spriteInfoList.Add(new TMP_Sprite { sprite = actionGlyph });
        keys.SpriteSheet.spriteInfoList.Add(new TMP_Sprite { sprite = dialogueGlyph });
        keys.ElementIdentifiers = new[]
        {
            new SpriteMapper_Keyboard.KeySprite { KeyCodeValue = (int)KeyCode.E, SpriteID = 0 },
            new SpriteMapper_Keyboard.KeySprite { KeyCodeValue = (int)KeyCode.Return, SpriteID = 1 }
        };
        // The mapper is built in code rather than deserialized, so this callback is called by hand
        // so that ElementIdentifiers take effect.
        keys.OnAfterDeserialize();
        PlayerManager.S.KeyboardMapper = keys;
        Player input = PlayerManager.S.GetPlayer(0).GetRewiredPlayer();
        input.controllers.hasKeyboard = true;
        var map = new ControllerMap(ControllerType.Keyboard, 0);
        // E maps to sprite 0 and Return to sprite 1. The asserts below expect dialogue targets to
        // show the Return glyph and the others the E glyph.
        map.AddElementMap(new ActionElementMap { actionId = 3, keyboardKeyCode = KeyCode.E });
        map.AddElementMap(new ActionElementMap { actionId = 5, keyboardKeyCode = KeyCode.Return });
        input.controllers.maps.AddMap(ReInput.controllers.Keyboard, map);

        Piku piku = PikuIdentity(Vector2.zero);
        var camGo = new GameObject("cam");
        camGo.SetActive(false);
        piku.PersonnalCamera = camGo.AddComponent<PikuCamera>();
        piku.PersonnalCamera.camComp = camGo.AddComponent<Camera>();
        piku.PersonnalCamera.camComp.orthographic = true;
        piku.PersonnalCamera.camComp.orthographicSize = 5f;
        camGo.transform.position = new Vector3(0f, 0f, -10f);

        var bubble = Make<NewUIKeyAction>();
        bubble.PikuTarget = piku;
        bubble.selfRect = bubble.gameObject.AddComponent<RectTransform>();
        bubble.canvas = new GameObject("canvas", typeof(RectTransform)).GetComponent<RectTransform>();
        bubble.canvas.sizeDelta = new Vector2(1600f, 900f);
        bubble.Img_Icon = new GameObject("icon").AddComponent<Image>();
        bubble.RectTransform_Icon = new GameObject("iconRect", typeof(RectTransform)).GetComponent<RectTransform>();
        bubble.InterrogationMark = new GameObject("mark").AddComponent<MeshRenderer>();
        bubble.arrowImg = new GameObject("arrow").AddComponent<Image>();
        bubble.PriceTag = new GameObject("price").AddComponent<TextMeshProUGUI>();
        bubble.PriceObject = bubble.PriceTag.transform;
        bubble.ObjectWrapper = new GameObject("wrapper", typeof(RectTransform)).GetComponent<RectTransform>();
        EngineLoop.Frame();
        return bubble;
    }

    static ActionModule Target(ActionTypeEnum type, Vector2 position)
    {
        var go = new GameObject("target");
        // The target object stays inactive, and Track is handed the module directly.
        go.SetActive(false);
        go.transform.position = position;
        var module = go.AddComponent<ActionModule>();
        module.ActionType = type;
        module.TriggerCollider = go.AddComponent<CircleCollider2D>();
        return module;
    }

    [Fact]
    public void DialogueTargetsShowTheDialogueButtonOthersTheActionButtonAndShopsTheirPrice()
    {
        Sprite action, dialogue;
        var bubble = Bubble(out action, out dialogue);
        Assert.False(bubble.enabled);

        var npc = Target(ActionTypeEnum.DIALOGUE, Vector2.zero);
        bubble.Track(npc, 0);
        Assert.True(bubble.enabled);
        Assert.Same(dialogue, bubble.Img_Icon.sprite);
        Assert.Equal(bubble.Size_IconForKeyboard, bubble.RectTransform_Icon.sizeDelta);
        Assert.Equal(Vector3.zero, bubble.PriceObject.localScale);
        // A target at the camera's centre is expected at anchored position (50, 50).
        Assert.Equal(new Vector2(50f, 50f), bubble.selfRect.anchoredPosition);

        var shop = Target(ActionTypeEnum.BUY, new Vector2(-2f, 0f));
        shop.buyableObject = shop.gameObject.AddComponent<BuyableObject>();
        shop.buyableObject.obj = ScriptableObject.CreateInstance<Inventory_Object>();
        shop.buyableObject.obj.Price = 12;
        // The bubble is turned off first, so this Track call starts from the same disabled state
        // as the first one.
        bubble.enabled = false;
        bubble.Track(shop, 0);
        Assert.Same(action, bubble.Img_Icon.sprite);
        Assert.True(bubble.hasPriceTag);
        Assert.Equal(Vector3.one, bubble.PriceObject.localScale);
        Assert.Equal("12", bubble.PriceTag.text);
        // The shop is 2 units left of the camera and level with it, so x moves below 50 while y
        // stays at 50.
        Assert.True(bubble.selfRect.anchoredPosition.x < -50f);
        Assert.Equal(50f, bubble.selfRect.anchoredPosition.y, 3);

        var door = Target(ActionTypeEnum.DEFAULT, Vector2.zero);
        // A DEFAULT target hides the price again by shrinking the price object back to zero scale.
        bubble.Track(door, 0);
        Assert.Same(action, bubble.Img_Icon.sprite);
        Assert.False(bubble.hasPriceTag);
        Assert.Equal(Vector3.zero, bubble.PriceObject.localScale);
    }
}

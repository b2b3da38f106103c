/*
 * Tests a BuyableObject stall driven by the dialogue system. Talking to it plays the "buy" line
 * with Yes and No answers. The lamp costs 5: with credit 5 a Yes pays it all, marks the shop
 * bought, disables the action, hides the stall, and gives the item through the catch animation
 * before the thanks line. With credit 4 the "poor" line plays and nothing changes, and a No ends
 * the talk with nothing spent. Build fills the fields that Answer and Finish use, so each test
 * calls it first.
 */
using Rewired;
using UnityEngine;
using Xunit;

// Buying from a merchant: the merchant asks, a "yes" with enough credit pays, hands the item over and thanks.
public class SavingShopTests : SaveTest
{
    DialogueManager manager;
    InventoryManager inventory;
    Inventory_Object lamp;
    BuyableObject shop;
    GameObject stall;

    /// <summary>
    /// Builds a fresh scene for each test. The dialogue sheet, whose keys "buy", "thanks" and
    /// "poor" match the shop's segments, is put on LevelSpecific.S before the shop wakes. The shop
    /// GameObject stays inactive until every field is set.
    /// </summary>
    void Build(int credit)
    {
        Slots();
        Achievements();
        manager = StoryRig.Dialogues();
        var piku = LevelSpecific.S.Piku;
        inventory = InventoryKit.Build(piku);
        lamp = InventoryItemKit.Item("Lamp", 3, 5);
        InventoryItemKit.Animation(inventory, lamp);
        inventory.Coins.AddCredit(credit);

        var sheet = ScriptableObject.CreateInstance<dialogueSO>();
        // Only the "buy" row has answers, given as pairs with "Yes" as choice 0 and "No" as choice
        // 1.
        sheet.list["buy"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Five coins?" }, ("Yes", "none"), ("No", "none"));
        sheet.list["thanks"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Thanks!" });
        sheet.list["poor"] = StoryRig.Row(DialExpression.MAD, new[] { "Not enough!" });
        LevelSpecific.S.SceneDialogues = sheet;

        var merchant = StoryRig.Npc<NPC>("Merchant", 3f);
        stall = new GameObject("Stall");
        var go = new GameObject("Lamp_Shop");
        go.SetActive(false);
        shop = go.AddComponent<BuyableObject>();
        shop.obj = lamp;
        shop.worldName = "Lamp_Shop";
        shop.Merchant = merchant;
        shop.am = go.AddComponent<ActionModule>();
        shop.am.TriggerCollider = go.AddComponent<CircleCollider2D>();
        shop.dial_Buy = new dialogueSegment("buy");
        shop.dial_Success = new dialogueSegment("thanks");
        shop.dial_NoMoney = new dialogueSegment("poor");
        // goToDeactivate lets the test see a purchase through the stall turning inactive.
        shop.goToDeactivate = new[] { stall };
        shop.particlePosition = go.transform;
        go.SetActive(true);
        EngineLoop.Frame();
    }

    // Reads the asking line, then picks the answer (0 yes, 1 no).
    void Answer(int choice)
    {
        // Launching the action with Piku starts the asking line. The 0.3 s wait lets it reach the
        // bubble before the tap moves on to the answers.
        shop.am.LaunchAction(LevelSpecific.S.Piku, 0);
        EngineLoop.Run(0.3f);
        Assert.Equal("Five coins?", manager.speechBubble.text.text);
        StoryRig.Tap();
        EngineLoop.Frame();
        // For No, a brief push on axis 0 moves the selection from the first answer to the second.
        // The stick is released before confirming so only one step is taken.
        if (choice == 1)
        {
            StoryRig.Pad.SetAxis(0, 1f);
            EngineLoop.Frame();
            StoryRig.Pad.SetAxis(0, 0f);
            EngineLoop.Run(0.5f);
        }
        StoryRig.Tap();
        // RunUntil's result is asserted, so a dialogue that never closes fails the test.
        // LastChoice confirms which answer was taken.
        Assert.True(StoryRig.RunUntil(() => !manager.isPlaying));
        Assert.Equal(choice, manager.LastChoice);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Waits for the follow-up dialogue to start, checks its line after 0.3 s, taps it away, and
    /// waits for it to close.
    /// </summary>
    void Finish(string line)
    {
        Assert.True(StoryRig.RunUntil(() => manager.isPlaying));
        EngineLoop.Run(0.3f);
        Assert.Equal(line, manager.speechBubble.text.text);
        StoryRig.Tap();
        Assert.True(StoryRig.RunUntil(() => !manager.isPlaying));
        EngineLoop.Run(0.1f);
    }

    [Fact]
    public void YesWithEnoughCreditPaysHandsTheItemOverAndThanks()
    {
        Build(5);
        Answer(0);
        // Payment and the stall changes are already done when Answer returns, before the item
        // arrives.
        Assert.Equal(0, inventory.Coins.CurrentCredit);
        Assert.True(shop.hasBeenBought);
        Assert.False(shop.am.enabled);
        Assert.False(stall.activeSelf);

        // The item comes in through the animation, which waits for a button.
        EngineLoop.Run(2.5f);
        Assert.False(inventory.Object_AlreadyInInventory(lamp, "Lamp_Shop"));
        Player pad = ReInput.players.GetPlayer(0);
        pad.SetButton(1, true);
        EngineLoop.Frame();
        pad.SetButton(1, false);
        Assert.True(inventory.Object_AlreadyInInventory(lamp, "Lamp_Shop"));
        Finish("Thanks!");
        Assert.Equal(NPC.behaviourEnum.PlayerInput, LevelSpecific.S.Piku.behaviourState);
    }

    [Fact]
    public void TooLittleCreditGetsNoMoneyAndNoKeepsEverything()
    {
        Build(4);
        Answer(0);
        Finish("Not enough!");
        Assert.Equal(4, inventory.Coins.CurrentCredit);
        Assert.False(shop.hasBeenBought);
        Assert.True(stall.activeSelf);
        Assert.False(inventory.Object_AlreadyInInventory(lamp, "Lamp_Shop"));

        // Raising credit to 14 shows that a No spends nothing even when the price can be paid.
        inventory.Coins.AddCredit(10);
        Answer(1);
        EngineLoop.Run(3f);
        Assert.False(manager.isPlaying);
        Assert.Equal(14, inventory.Coins.CurrentCredit);
        Assert.False(shop.hasBeenBought);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, LevelSpecific.S.Piku.behaviourState);

        // Once the item is owned, the shop is closed on the next visit.
        inventory.Object_Add(lamp, "Lamp_Shop");
        var go = new GameObject("Again");
        go.SetActive(false);
        var again = go.AddComponent<BuyableObject>();
        again.obj = lamp;
        again.worldName = "Lamp_Shop";
        again.am = go.AddComponent<ActionModule>();
        again.am.TriggerCollider = go.AddComponent<CircleCollider2D>();
        again.goToDeactivate = new[] { stall };
        go.SetActive(true);
        EngineLoop.Frame();
        Assert.True(again.hasBeenBought);
        Assert.False(again.am.enabled);
        Assert.False(stall.activeSelf);
    }
}

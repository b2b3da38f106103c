/*
 * Tests the mountain village's beast event from two starting segments. A shared builder creates
 * two houses with inactive outside doors, the poster, the coins, the villager wrapper, the camera
 * bounds, the bridge triggers, the spider bridge and the guide fly. These are built on inactive
 * objects, so the event finds them filled in when it starts. From segment 1, the event locks the
 * village and moves to 2 while staying in progress. From segment 3, it waits for the bridge's
 * repair flag and then moves to 4.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryMountainBeastTests : EngineTest
{
    // The mountain village: its houses (with outside doors), the baskick poster, the coins, the
    // villagers' wrapper, the spider bridge, the fly that shows the way and the painter's event.
    static Event_MountainVillage_Beast Village(int segment)
    {
        StoryRig.Dialogues();
        StoryRig.Story(segment);
        StoryMusic.Tracks(1);
        StoryEventKit.Sheet("villagerDontEnter", "villagerEndBridge1", "villagerEndBridge2");
        var go = new GameObject("BeastEvent");
        go.SetActive(false);
        Event_MountainVillage_Beast ev = go.AddComponent<Event_MountainVillage_Beast>();
        ev.piku = LevelSpecific.S.Piku;
        ev.Houses = new House[2];
        for (int i = 0; i < ev.Houses.Length; i++)
        {
            var houseGo = new GameObject("House");
            houseGo.SetActive(false);
            ev.Houses[i] = houseGo.AddComponent<House>();
            // IDs start at 1, so the two houses get 1 and 2.
            ev.Houses[i].UniqueID = i + 1;
            houseGo.SetActive(true);
            var doorGo = new GameObject("Door");
            doorGo.SetActive(false);
            // The door's object is never activated, and the tests read only its locked flag.
            ev.Houses[i].ExtDoor = doorGo.AddComponent<Door>();
        }
        ev.baskickPoster = new GameObject("Poster");
        ev.CoinsWrapper = new GameObject("Coins");
        ev.NormalVillagersWrapper = new GameObject("Villagers");
        // The villager wrapper starts hidden and the field camera bounds start disabled, so the
        // tests can see which of them the event turns on.
        ev.NormalVillagersWrapper.SetActive(false);
        var boundsGo = new GameObject("FieldBounds");
        boundsGo.SetActive(false);
        ev.CamBounds_Field = boundsGo.AddComponent<CamBounds>();
        ev.CamBounds_Field.enabled = false;
        ev.Trigger_OnBridge = StoryEventKit.Zone(100f);
        ev.Trigger_DoneBridge = StoryEventKit.Zone(200f);
        var spiderGo = new GameObject("BridgeAndSpider");
        spiderGo.SetActive(false);
        ev.BridgeAndSpider = spiderGo.AddComponent<MountainVillage_BridgeSpider>();
        ev.BridgeAndSpider.flyTarget = StoryEventKit.Spot(150f);
        var flyGo = new GameObject("HelpFly");
        flyGo.SetActive(false);
        ev.helpFlyBridge = flyGo.AddComponent<HelpFly>();
        ev.helpFlyBridge.fly = flyGo.AddComponent<Fly>();
        ev.helpFlyBridge.FlyRenderers = new MeshRenderer[0];
        ev.OutsideVillagers = new[] { StandingCast.Villager("Outside", 20f) };
        ev.Villager_SurpriseAfterBridge = StandingCast.Villager("Surprised", 210f);
        ev.Villager_IreneAfterBridge = StandingCast.Villager("Irene", 220f);
        go.SetActive(true);
        return ev;
    }

    [Fact]
    public void BeastFromTheStartLocksTheVillageAndMovesTo2()
    {
        Event_MountainVillage_Beast ev = Village(1);
        // Two tenths of a second are enough for the event to run its segment-1 start and advance
        // the story.
        EngineLoop.Run(0.2f);
        Assert.Equal(2, MainStory_Manager.S.CurrentSegment);
        Assert.True(ev.Houses[0].ExtDoor.isLocked && ev.Houses[1].ExtDoor.isLocked);
        Assert.False(ev.baskickPoster.activeSelf);
        Assert.False(ev.CoinsWrapper.activeSelf);
        Assert.True(ev.CamBounds_Field.enabled);
        // The beast's scene then waits for Piku on the bridge.
        Assert.Equal(Pikuniku.Event.EventState.IN_PROGRESS, ev.State);
    }

    [Fact]
    public void RepairedBridgeMovesTheVillageFrom3To4()
    {
        Event_MountainVillage_Beast ev = Village(3);
        EngineLoop.Run(0.2f);
        Assert.Equal(3, MainStory_Manager.S.CurrentSegment);
        Assert.True(ev.NormalVillagersWrapper.activeSelf);
        Assert.True(ev.OutsideVillagers[0].canTalk);
        Assert.True(ev.helpFlyBridge.enabled);
        // At segment 3 the guide fly is aimed at the spider bridge's own fly target.
        Assert.Equal(ev.BridgeAndSpider.flyTarget, ev.helpFlyBridge.target);
        Assert.True(ev.Houses[0].ExtDoor.isLocked);

        // The repair flag is set directly; after it, the fly is switched off and the surprised
        // villager appears, while the doors stay locked.
        ev.BridgeAndSpider.hasBeenRepaired = true;
        EngineLoop.Run(0.2f);
        Assert.Equal(4, MainStory_Manager.S.CurrentSegment);
        Assert.False(ev.helpFlyBridge.enabled);
        Assert.True(ev.Villager_SurpriseAfterBridge.gameObject.activeSelf);
        Assert.True(ev.Houses[0].ExtDoor.isLocked);
    }
}

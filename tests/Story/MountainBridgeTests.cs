using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryMountainBridgeTests : EngineTest
{
    // Scene pieces for the beast's event at segment 4: a walking Piku at the bridge's end with its
    // camera, two walking villagers who come to talk, the unlocked houses and the painter's event
    // that the chain starts next.
    [Fact]
    public void AfterTheBridgeTheVillagersTalkAndLeaveThenTheChainGoesOnTo5()
    {
        PikuRig.Ground(0f, 200f);
        Piku piku = PikuRig.Build(200f, false);
        WalkingCast.Stage(piku, 4);
        StoryMusic.Tracks(1);
        StoryEventKit.Sheet("villagerDontEnter", "villagerEndBridge1", "villagerEndBridge2");

        var go = new GameObject("BeastEvent");
        go.SetActive(false);
        Event_MountainVillage_Beast ev = go.AddComponent<Event_MountainVillage_Beast>();
        ev.piku = piku;
        var houseGo = new GameObject("House");
        houseGo.SetActive(false);
        House house = houseGo.AddComponent<House>();
        house.UniqueID = 1;
        houseGo.SetActive(true);
        var doorGo = new GameObject("Door");
        doorGo.SetActive(false);
        house.ExtDoor = doorGo.AddComponent<Door>();
        ev.Houses = new[] { house };
        ev.baskickPoster = new GameObject("Poster");
        ev.CoinsWrapper = new GameObject("Coins");
        ev.Trigger_DoneBridge = StoryEventKit.Zone(200f);
        ev.FarAwaypos = StoryEventKit.Spot(260f);
        ev.DoneBridge_Pos = StoryEventKit.Spot(204f);
        ev.OutsideVillagers = new Villager[0];
        ev.bridgeCamBounds = new GameObject("BridgeBounds").AddComponent<CamBounds>();
        ev.Villager_SurpriseAfterBridge = WalkingCast.Villager(205f, false);
        ev.Villager_IreneAfterBridge = WalkingCast.Villager(214f, false);

        var painterGo = new GameObject("PainterEvent");
        painterGo.SetActive(false);
        ev.painterEvent = painterGo.AddComponent<Event_MountainVillage_Painter>();
        ev.painterEvent.StartsWithScene = false;
        ev.painterEvent.piku = piku;
        ev.painterEvent.Trigger_InsidePainter = StoryEventKit.Zone(100f);
        painterGo.SetActive(true);
        go.SetActive(true);

        var said = new List<string>();
        Assert.True(StoryEventKit.RunUntil(said, () => MainStory_Manager.S.CurrentSegment == 5, 20f));
        Assert.Equal(new[] { "villagerEndBridge1", "villagerEndBridge2" }, said);
        // Both villagers walked out of the camera's view before being put away.
        Assert.False(ev.Villager_SurpriseAfterBridge.gameObject.activeSelf);
        Assert.False(ev.Villager_IreneAfterBridge.gameObject.activeSelf);
        Assert.True(ev.Villager_IreneAfterBridge.bodyRb.position.x > LevelSpecific.S.PikuCam.camRect.xMax);
        Assert.True(ev.Villager_SurpriseAfterBridge.bodyRb.position.x > LevelSpecific.S.PikuCam.camRect.xMax);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);

        EngineLoop.Frame();
        Assert.False(house.ExtDoor.isLocked);
        Assert.True(ev.baskickPoster.activeSelf);
        Assert.True(ev.IsDone());
        // The painter's quest starts: it waits for Piku at the painter's house.
        Assert.Equal(Pikuniku.Event.EventState.IN_PROGRESS, ev.painterEvent.State);
    }
}

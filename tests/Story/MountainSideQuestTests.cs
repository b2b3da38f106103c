/*
 * Checks the baskick basket event at segment 10. On its first frame it finishes, makes the
 * villager talkable with a custom dialogue coroutine and sets the poster's first line. A won game
 * shows the trophy and writes a flag to save slot 0, and a later visit reads that flag back.
 */
using UnityEngine;
using Xunit;

public class StoryMountainSideQuestTests : EngineTest
{
    static Event_MountainVillage_Basket Basket()
    {
        var go = new GameObject("BasketEvent");
        go.SetActive(false);
        Event_MountainVillage_Basket ev = go.AddComponent<Event_MountainVillage_Basket>();
        ev.villager = StoryRig.Npc<Villager>("basketVillager", 5f, false);
        ev.villager.canTalk = false;
        ev.posterDm = new GameObject("Poster").AddComponent<dialogueModule>();
        ev.gameObject_trophy = new GameObject("Trophy");
        ev.gameObject_trophy.SetActive(false);
        go.SetActive(true);
        return ev;
    }

    [Fact]
    public void BasketOffersItsMatchAndAFirstWinKeepsTheTrophyInTheSave()
    {
        StoryRig.Story(10);
        Event_MountainVillage_Basket ev = Basket();
        EngineLoop.Frame();
        Assert.True(ev.IsDone());
        Assert.True(ev.villager.canTalk);
        Assert.NotNull(ev.villager.dialogueModule.customCoroutineDial);
        Assert.Equal("baskickPoster_backOn", ev.posterDm.segmentList[0].ID);

        // A lost game leaves the trophy hidden; only a win shows it and sets the saved flag.
        ev.OnGameEnd(false);
        Assert.False(ev.gameObject_trophy.activeSelf);
        ev.OnGameEnd(true);
        Assert.True(ev.gameObject_trophy.activeSelf);
        var onDisk = new Pikuniku.Persistence.SlotData(0);
        onDisk.Load();
        Assert.True(onDisk.Get("baskick_wonAtLeastOnce", false));

        // The next visit shows the trophy from the save.
        Object.Destroy(ev.gameObject);
        EngineLoop.Frame();
        Event_MountainVillage_Basket again = Basket();
        EngineLoop.Frame();
        Assert.True(again.gameObject_trophy.activeSelf);
    }
}

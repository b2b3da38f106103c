using System;
using Pikuniku.Persistence;
using UnityEngine;

// Base of the tests that read or write saves or fill the scene build list: the game-wide slot is read afresh
// from the test's own save folder (EngineTest's), and the build list is emptied afterwards.
public abstract class SaveTest : EngineTest, IDisposable
{
    protected SaveTest()
    {
        Slot.Global.Load();
    }

    public new void Dispose()
    {
        base.Dispose();
        UnityEngine.SceneManagement.SceneManager.ClearBuild();
    }

    // The save owner a scene starts with: it loads the global slot and story slot `index` from the folder.
    protected static SlotManager Slots(int index = 0)
    {
        var go = new GameObject("SlotManager");
        go.SetActive(false);
        var slots = go.AddComponent<SlotManager>();
        slots.SlotIndex = index;
        go.SetActive(true);
        return slots;
    }

    // The dummy achievement backend, as AchievementManagerFactory leaves it.
    protected static Pikuniku.Achievements.AchievementManager Achievements()
    {
        return Make<Pikuniku.Achievements.AchievementManagerDummy>();
    }
}

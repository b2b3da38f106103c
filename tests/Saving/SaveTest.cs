using System;
using System.IO;
using Pikuniku.Persistence;
using UnityEngine;

// Base of the saving tests: each test gets a fresh save folder, removed afterwards.
public abstract class SaveTest : EngineTest, IDisposable
{
    protected readonly string SaveFolder;

    protected SaveTest()
    {
        SaveFolder = Path.Combine(Path.GetTempPath(), "saving_tests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(SaveFolder);
        Application.persistentDataPath = SaveFolder;
    }

    public new void Dispose()
    {
        base.Dispose();
        if (Directory.Exists(SaveFolder))
        {
            Directory.Delete(SaveFolder, true);
        }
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

using System;
using System.IO;
using Pikuniku.Persistence;
using UnityEngine;

// Base of the menu tests that read or write saves or fill the scene build list: each test gets a save folder of
// its own, removed afterwards with the build list.
public abstract class MenuSaveTest : EngineTest, IDisposable
{
    protected readonly string SaveFolder;

    protected MenuSaveTest()
    {
        SaveFolder = Path.Combine(Path.GetTempPath(), "menus_tests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(SaveFolder);
        Application.persistentDataPath = SaveFolder;
        Slot.Global.Load();
    }

    public new void Dispose()
    {
        base.Dispose();
        UnityEngine.SceneManagement.SceneManager.ClearBuild();
        if (Directory.Exists(SaveFolder))
        {
            Directory.Delete(SaveFolder, true);
        }
    }
}

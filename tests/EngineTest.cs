using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine (no objects, time at 0, timeScale 1) and saves in a folder of its own.
public abstract class EngineTest : IDisposable
{
    readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = saveFolder;
        GameManager.isPausing = false;
        GameManager.dialogueIsPlaying = false;
        GameManager.OpenedMenu = 0;
        GameManager.timeScale = 1f;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
    }

    protected static T Make<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    // The scene hub that every story scene holds.
    protected static LevelSpecific Level()
    {
        return LevelSpecific.S != null ? LevelSpecific.S : Make<LevelSpecific>();
    }

    // A Piku that only stands for the player's identity: its object stays inactive, so none of its
    // messages run, and its body collider is what IsPiku recognises.
    protected static Piku PikuIdentity(Vector2 position = default(Vector2))
    {
        var root = new GameObject("Piku");
        root.SetActive(false);
        var body = new GameObject("Body");
        body.transform.SetParent(root.transform);
        body.transform.position = position;
        var piku = root.AddComponent<Piku>();
        piku.bodyTransform = body.transform;
        piku.bodyRb = body.AddComponent<Rigidbody2D>();
        piku.bodyCollider = body.AddComponent<CircleCollider2D>();
        Level().Piku = piku;
        return piku;
    }
}

/*
 * The scene's hub, reached through LevelSpecific.S: its characters and cameras, what kind of scene
 * it is, its dialogue sheets and saving parameters, and the registries that scene objects fill on
 * start so that colliders can be matched to Pikus, villagers, kick modules, hooks, action
 * detectors, houses and special platforms.
 */
using System.Collections.Generic;
using UnityEngine;
using Pikuniku.Persistence;

/// <summary>
/// Awake makes this the hub in S, notes the start time, picks the scene name from SceneAsset or
/// else from GameManager, and sets the global play mode. OnDestroy undoes this only if S still
/// points here: it saves with Save_OnEnd when that was set, records the scene as the last one
/// played and clears S. Between these, scene objects fill the public registries, and the lookup
/// methods answer whether a given collider belongs to one of the registered objects. Dialogue
/// occurrence counts live here too, so they start again from zero with each new hub.
/// </summary>
public class LevelSpecific : MonoBehaviour
{
    public static LevelSpecific S;

    [Header("Scene")]
    public PlayMode SceneType = PlayMode.STORY;
    public SceneSO SceneAsset;
    public dialogueSO SceneDialogues;
    public dialogueSO LocationDialogues;
    public WorldBounds worldBounds;
    public bool AllowInteraction = true;
    public SavingParameters Save_AtRuntime = new SavingParameters(true, true, false, false, false, false, false, false);
    /// <summary>
    /// Not serialized, so it is null unless code assigns it at runtime; while it stays null,
    /// OnDestroy saves nothing.
    /// </summary>
    [System.NonSerialized] public SavingParameters Save_OnEnd;

    [Header("Characters")]
    public Piku Piku;
    public Piku Niku;
    /// <summary>
    /// Changed only by a successful IsPiku call; a failed call keeps the previous match.
    /// </summary>
    [System.NonSerialized] public Piku lastAskedPiku;

    [Header("Cameras")]
    public PikuCamera PikuCam;
    public PikuCamera NikuCam;
    public Pikuniku.SplitCamera.SplitCamera splitCam;

    /// <summary>
    /// Time.time as it was when Awake ran.
    /// </summary>
    [System.NonSerialized] public float timeOnStart;

    /// <summary>
    /// Searched linearly by GetVillager; the 32 is only the starting capacity, not a limit.
    /// </summary>
    public readonly List<Villager> VillagersInScene = new List<Villager>(32);
    public readonly Dictionary<Rigidbody2D, KickModule> kmInScene = new Dictionary<Rigidbody2D, KickModule>(64);
    public readonly Dictionary<int, Hook> hookInScene = new Dictionary<int, Hook>(16);
    public readonly Dictionary<Collider2D, ActionDetector> actionDetectorInScene = new Dictionary<Collider2D, ActionDetector>(8);
    public readonly Dictionary<int, House> housesInScene = new Dictionary<int, House>(8);

    private readonly Dictionary<Collider2D, SpecialPlatform> specialPlatformsInScene = new Dictionary<Collider2D, SpecialPlatform>(16);
    private readonly List<ZiplinePoint> ziplinesInScene = new List<ZiplinePoint>(8);
    /// <summary>
    /// Count per dialogue segment ID. These counts only ever go up and are not saved.
    /// </summary>
    private readonly Dictionary<string, int> dialOccurrences = new Dictionary<string, int>(64);

    private string sceneName;

    void Awake()
    {
        S = this;
        timeOnStart = Time.time;
        // Kept in a field so that OnDestroy can report the scene name.
        sceneName = SceneAsset != null ? SceneAsset.SceneName : GameManager.CurrentSceneName;
        GameManager.CurrentPlayMode = SceneType;
    }

    void OnDestroy()
    {
        // If a newer hub has already replaced S, this one must neither save nor clear S, or it
        // would wipe out the newer scene's reference.
        if (S != this)
        {
            return;
        }

        // Saves only when a runtime caller set Save_OnEnd and a SlotManager exists.
        if (Save_OnEnd != null && SlotManager.S != null)
        {
            SlotManager.S.Save(Save_OnEnd);
        }

        GameManager.LastRuntimePlayedScene = sceneName;
        S = null;
    }

    #region Characters

    // Whether the collider is the body of Piku or Niku; the match is also kept in lastAskedPiku.
    public bool IsPiku(Collider2D collider, out Piku piku)
    {
        piku = null;
        // A null collider is turned away first, so it can never match a character whose
        // bodyCollider is null.
        if (collider == null)
        {
            return false;
        }

        // Piku is tested before Niku, so if the two share a collider, Piku is the one returned.
        if (Piku != null && Piku.bodyCollider == collider)
        {
            piku = Piku;
        }
        else if (Niku != null && Niku.bodyCollider == collider)
        {
            piku = Niku;
        }
        else
        {
            return false;
        }

        lastAskedPiku = piku;
        return true;
    }

    public bool IsPikuInHouse()
    {
        return Piku != null && Piku.CurrentHouse != null;
    }

    public bool GetVillager(Collider2D collider, out Villager villager)
    {
        for (int i = 0; i < VillagersInScene.Count; i++)
        {
            // Null entries are skipped, and the first villager whose body matches wins.
            if (VillagersInScene[i] != null && VillagersInScene[i].bodyCollider == collider)
            {
                villager = VillagersInScene[i];
                return true;
            }
        }

        villager = null;
        return false;
    }

    public bool IsActionDetector(Collider2D collider, out ActionDetector actionDetector)
    {
        // Dictionary lookups throw on a null key, so this guard returns false instead.
        if (collider == null)
        {
            actionDetector = null;
            return false;
        }
        return actionDetectorInScene.TryGetValue(collider, out actionDetector);
    }

    #endregion

    #region Special platforms and ziplines

    public void RegisterSpecialPlatform(Collider2D collider, SpecialPlatform platform)
    {
        // Uses the indexer, so registering the same collider again replaces the earlier platform
        // instead of throwing.
        specialPlatformsInScene[collider] = platform;
    }

    public void UnregisterSpecialPlatform(SpecialPlatform platform)
    {
        // Finds the collider by a linear search over the values. It returns right after Remove,
        // because enumerating a Dictionary after changing it throws. A platform registered under
        // several colliders therefore loses one entry per call.
        foreach (KeyValuePair<Collider2D, SpecialPlatform> pair in specialPlatformsInScene)
        {
            if (pair.Value == platform)
            {
                specialPlatformsInScene.Remove(pair.Key);
                return;
            }
        }
    }

    public void EnterSpecialPlatform(Piku piku, Collider2D collider)
    {
        SpecialPlatform platform;
        // A destroyed platform can remain as a value, and Unity's null check makes it compare
        // equal to null, so it is skipped.
        if (specialPlatformsInScene.TryGetValue(collider, out platform) && platform != null)
        {
            platform.CheckEnter(piku, collider);
        }
    }

    public void ExitSpecialPlatform(Piku piku, Collider2D collider)
    {
        SpecialPlatform platform;
        if (specialPlatformsInScene.TryGetValue(collider, out platform) && platform != null)
        {
            platform.CheckExit(piku, collider);
        }
    }

    public void RegisterZipline(ZiplinePoint point)
    {
        // Contains makes a repeated registration harmless, at the cost of a linear scan.
        if (!ziplinesInScene.Contains(point))
        {
            ziplinesInScene.Add(point);
        }
    }

    #endregion

    #region Dialogues

    public void AddDialOccurrence(string segmentID)
    {
        int count;
        // TryGetValue leaves count at 0 for an ID not seen before, so the first call stores 1 and
        // a second call stores 2.
        dialOccurrences.TryGetValue(segmentID, out count);
        dialOccurrences[segmentID] = count + 1;
    }

    public int GetDialOccurrenceCount(string segmentID)
    {
        int count;
        // Gives 0 for an ID that has never been counted.
        dialOccurrences.TryGetValue(segmentID, out count);
        return count;
    }

    // A dialogue's FUNCTION callback: calls the method of that name on this scene object's scripts.
    public void ExecuteDialogueAction(string functionName)
    {
        // SendMessage reaches every MonoBehaviour on this GameObject. With DontRequireReceiver, a
        // name that no script implements is ignored silently.
        SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
    }

    #endregion

    #region Music

    public void StopWorldMusic(float fadeDuration = 5f)
    {
        GameManager.SoundSystem.WorldMusic.Pause(fadeDuration);
    }

    public void ResumeWorldMusic(float fadeDuration = 5f)
    {
        GameManager.SoundSystem.WorldMusic.Resume(fadeDuration);
    }

    #endregion
}

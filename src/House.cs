/*
 * Represents an enterable building: it registers itself by ID with the level, passes lock requests
 * to its exterior door and, when a door sequence reports entry or exit, fires inspector events,
 * tells the NPC and optionally changes the music cutoff.
 */
using UnityEngine;
using UnityEngine.Events;

public class House : MonoBehaviour
{
    public Door ExtDoor, IntDoor;
    public CamBounds camBounds;
    public UnityEvent OnEnterEvents;
    public UnityEvent OnExitEvents;

    public bool WithMusicCutoff;

    [ReadOnly] public int UniqueID = -1;

    public void OnValidate()
    {
        // A random ID is given only while the stored value is negative, so it stays fixed once
        // set.
        if (UniqueID < 0)
        {
            UniqueID = PribezaHelpers.GetRandomID();
        }
    }

    public void Awake()
    {
        // Registers under UniqueID, so each house in a scene needs its own ID.
        LevelSpecific.S.housesInScene.Add(UniqueID, this);
    }

    #region House interactions

    public void Lock(dialogueSegment LockedDialogue = null, Inventory_Object Key = null)
    {
        // A house with no exterior door ignores lock and unlock requests.
        if (!ExtDoor) { return; }
        ExtDoor.Lock(LockedDialogue, Key);
    }

    public void Unlock()
    {
        if (!ExtDoor) { return; }
        ExtDoor.Unlock();
    }

    public void OnEnter(NPC npc)
    {
        OnEnterEvents.Invoke();

        npc.EnterHouse(this);

        if (WithMusicCutoff)
        {
            // Entering lowers the cutoff value; OnExit sets it back to 1.
            GameManager.SoundSystem.SetMusicCutoff(.01f, 1f);
        }
    }

    public void OnExit(NPC npc)
    {
        OnExitEvents.Invoke();

        npc.ExitHouse(this);

        if (WithMusicCutoff)
        {
            GameManager.SoundSystem.SetMusicCutoff(1f, 1f);
        }
    }

    #endregion
}

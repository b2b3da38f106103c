/*
 * Tracks whether the character referenced as Piku, and in coop mode Niku, is inside this trigger,
 * and tells that character to enter water once the collider is taller than 0.5 units. Entry sets a
 * presence flag from LevelSpecific.S.lastAskedPiku, and Update keeps re-checking the height while
 * anyone is inside. Exit calls RemoveWater only for a character that was actually added, so each
 * AddToWater is paired with at most one RemoveWater.
 */
using UnityEngine;

public class WaterDetector : MonoBehaviour
{
    public Collider2D collido;

    /// <summary>
    /// Falls back to the Collider2D on this object when none was assigned, and caches it into
    /// collido.
    /// </summary>
    private Collider2D trueCollido
    {
        get
        {
            if (collido == null)
            {
                collido = GetComponent<Collider2D>();
            }
            return collido;
        }
    }

    bool PikuInHere;
    bool NikuInHere;
    bool AddedPikuToWater;
    bool AddedNikuToWater;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku()) { return; }

        // The collision is attributed to whichever character lastAskedPiku currently names, not
        // read from the collision itself.
        if (LevelSpecific.S.lastAskedPiku == LevelSpecific.S.Piku)
        {
            PikuInHere = true;
        }
        else if (LevelSpecific.S.lastAskedPiku == LevelSpecific.S.Niku)
        {
            NikuInHere = true;
        }

        CheckForAddWater();

        // Keeps Update running, so a collider that is still too short at entry is re-checked every
        // frame.
        enabled = true;
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.IsPiku()) { return; }

        if (LevelSpecific.S.lastAskedPiku == LevelSpecific.S.Piku)
        {
            PikuInHere = false;
            if (AddedPikuToWater)
            {
                AddedPikuToWater = false;
                LevelSpecific.S.Piku.RemoveWater();
            }
        }
        else if (GameManager.CurrentPlayMode == PlayMode.COOP)
        {
            if (LevelSpecific.S.lastAskedPiku == LevelSpecific.S.Niku)
            {
                NikuInHere = false;
                if (AddedNikuToWater)
                {
                    AddedNikuToWater = false;
                    LevelSpecific.S.Niku.RemoveWater();
                }
            }
        }

        if (!PikuInHere && !NikuInHere)
        {
            // With nobody inside there is nothing left to re-check, so Update stops.
            enabled = false;
        }
    }

    public void Update()
    {
        CheckForAddWater();
    }

    public void CheckForAddWater()
    {
        if (PikuInHere && !AddedPikuToWater)
        {
            // Height test on the world-space bounds: for example, a collider 0.4 units tall adds
            // no one until it grows past 0.5.
            if (trueCollido.bounds.size.y > 0.5f)
            {
                AddedPikuToWater = true;
                LevelSpecific.S.Piku.AddToWater();
            }
        }

        // Outside coop mode Niku is never added.
        if (GameManager.CurrentPlayMode != PlayMode.COOP) { return; }

        if (NikuInHere && !AddedNikuToWater)
        {
            if (trueCollido.bounds.size.y > 0.5f)
            {
                AddedNikuToWater = true;
                LevelSpecific.S.Niku.AddToWater();
            }
        }
    }
}

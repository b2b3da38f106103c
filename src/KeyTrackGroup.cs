/*
 * The pool of on-screen input bubbles (NewUIKeyAction), reached through KeyTrackGroup.S. An action
 * detector takes the first bubble not yet given to a Piku; when all are taken the first is copied.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyTrackGroup : MonoBehaviour
{
    public static KeyTrackGroup S;

    public List<NewUIKeyAction> Tracks = new List<NewUIKeyAction>();

    void Awake()
    {
        S = this;
        if (Tracks.Count == 0)
        {
            Tracks.AddRange(GetComponentsInChildren<NewUIKeyAction>(true));
        }
    }

    public NewUIKeyAction GetFirstTrackCapsAvailable()
    {
        for (int i = 0; i < Tracks.Count; i++)
        {
            if (Tracks[i] != null && Tracks[i].PikuTarget == null)
            {
                return Tracks[i];
            }
        }

        NewUIKeyAction model = Tracks.Find(t => t != null);
        if (model == null)
        {
            Debug.LogError("KeyTrackGroup has no NewUIKeyAction to hand out.");
            return null;
        }

        NewUIKeyAction track = Instantiate(model, model.transform.parent);
        track.PikuTarget = null;
        Tracks.Add(track);
        return track;
    }
}

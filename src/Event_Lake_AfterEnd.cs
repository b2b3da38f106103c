/*
 * From story segment 47 onward, turns off every object to deactivate and then turns on every
 * object to activate, in one pass with no waiting.
 */
using Pikuniku.Event;
using UnityEngine;

public class Event_Lake_AfterEnd : EventScript
{
    const int segment_worm3 = 47;

    public override System.Collections.IEnumerator EventsCoroutine()
    {
        // The >= check keeps the changed layout for all later segments.
        if (MainStory_Manager.S.CurrentSegment >= segment_worm3)
        {
            for (int i = 0; i < GOToDeactivate.Length; i++)
            {
                GOToDeactivate[i].SetActive(false);
            }
            for (int j = 0; j < GOToActivate.Length; j++)
            {
                GOToActivate[j].SetActive(true);
            }
        }
        yield break;
    }
    public GameObject[] GOToDeactivate, GOToActivate;
}

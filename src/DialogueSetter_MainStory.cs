/*
 * Switches a dialogueModule's dialogue as the main story advances: Start applies the segment that
 * is current and then subscribes Set to the story manager's new-segment event. Set picks the last
 * entry whose `when` is not above the segment index and hands its dialogue to `dm`.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class DialogueSetter_MainStory : MonoBehaviour
{
    public MainStory_SO MainStory;
    public dialogueModule dm;

    [System.Serializable]
    public class MainStory_Dialogue
    {
        /// <summary>
        /// First main-story segment index from which this dialogue applies; entries are expected in
        /// ascending order of this value.
        /// </summary>
        [MinValue(0)]
        public int when = 0;
        public dialogueSegment dialSeg;
    }
    public MainStory_Dialogue[] dialogues;
    /// <summary>
    /// Index of the entry last pushed to `dm`; -1 means none yet, so the first Set always applies
    /// one.
    /// </summary>
    int LastSelected = -1;

    // Start is called before the first frame update
    void Start()
    {
        // Without a target module there is nothing to drive, so the event is never subscribed
        // either.
        if (!dm) { return; }

        Set(MainStory_Manager.S.CurrentSegment);
        MainStory_Manager.S.OnNewSegmentEvent += Set;
    }

    public void Set(int segmentIndex)
    {
        if (dialogues.Length == 0) { return; }
        if(dialogues.Length == 1)
        {
            dm.SetDialogues(dialogues[0].dialSeg);
        }

        //Find the dialogue corresponding to current segment
        int currentDialIndex = 0;
        // Walks forward and stops at the first entry that starts later, so the order of the array
        // matters. With `when` values 0, 3 and 7 and segment 5, index 1 is chosen.
        for(int i = 0; i < dialogues.Length; i++)
        {
            if (dialogues[i].when <= segmentIndex)
            { currentDialIndex = i; }
            else
                break;
        }

        // Skips re-applying the same entry, since SetDialogues would otherwise reset the module's
        // talked flag on every event.
        if (currentDialIndex == LastSelected) { return; }

        dm.SetDialogues(dialogues[currentDialIndex].dialSeg);
        LastSelected = currentDialIndex;
    }
}

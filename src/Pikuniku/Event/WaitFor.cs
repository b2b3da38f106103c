/*
 * Builds yield instructions that pause a coroutine until dialogue has happened, either by name or
 * by NPC talk flags.
 */
using UnityEngine;

namespace Pikuniku.Event
{
    public abstract class WaitFor
    {
        public static CustomYieldInstruction Dialogue(string name, int times = 1)
        {
            // The wait ends once the named dialogue's count reaches times; if it already has, it
            // ends at once.
            return new WaitUntil(() => LevelSpecific.S.GetDialOccurrenceCount(name) >= times);
        }

        public static CustomYieldInstruction Dialogue(NPC npc, bool reset = true)
        {
            // The flag is reset right away, when the instruction is built, so talk from before
            // this call does not count.
            if(reset)
                npc.hasAlreadyTalked = false;

            return new WaitUntil(() => npc.hasAlreadyTalked);
        }

        public static CustomYieldInstruction Dialogue(bool reset = true, params NPC[] npcs)
        {
            if (reset)
            {
                for (int i = 0; i < npcs.Length; i++)
                    npcs[i].hasAlreadyTalked = false;
            }

            // Any one NPC talking ends the wait. An empty list never ends it.
            return new WaitUntil(() =>
            {
                for (int i = 0; i < npcs.Length; i++)
                {
                    if (npcs[i].hasAlreadyTalked)
                        return true;
                }

                return false;
            });
        }
    }
}

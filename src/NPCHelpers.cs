/*
 * Helpers over groups of NPCs.
 */
using UnityEngine;

public static class NPCHelpers
{
    // The NPC furthest along the given horizontal direction (1: rightmost, -1: leftmost), i.e. the
    // one at the front of the group when it walks that way. Null entries are skipped.
    public static NPC GetEndNPC(int direction, NPC[] npcs)
    {
        NPC end = null;
        float best = float.NegativeInfinity;
        for (int i = 0; i < npcs.Length; i++)
        {
            if (npcs[i] == null)
            {
                continue;
            }
            float x = (npcs[i].bodyTransform != null ? npcs[i].bodyTransform.position.x : npcs[i].transform.position.x) * direction;
            if (end == null || x > best)
            {
                end = npcs[i];
                best = x;
            }
        }
        return end;
    }
}

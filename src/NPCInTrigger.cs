/*
 * Keeps a list of the Piku characters currently inside this trigger. One entry is added on each
 * enter, and on each exit the first entry whose body collider is the exiting collider is removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCInTrigger : MonoBehaviour
{
    public List<NPC> NPCs = new List<NPC>(20);

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (LevelSpecific.S.IsPiku(collision, out var piku)) NPCs.Add(piku);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        for (int i = 0; i < NPCs.Count; i++)
        {
            if (!NPCs[i].bodyCollider.Equals(collision)) continue;
            NPCs.RemoveAt(i);
            break;
        }
    }
}

/*
 * ExpressionModule-free utility whose ExposeInEditor-marked FixIt points each active NPC's
 * meshTransform at the transform of its bodyMesh.
 */
using UnityEngine;

public class FixLegs : MonoBehaviour
{
    [ExposeInEditor(RuntimeOnly = false)]
    private void FixIt()
    {
        NPC[] array = Object.FindObjectsOfType<NPC>();
        foreach (NPC npc in array)
        {
            npc.meshTransform = npc.bodyMesh.transform;
        }
    }
}

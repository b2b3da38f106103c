/*
 * Makes a group of NPCs look intensely at one target (a character or a place), or stop doing so.
 */
using UnityEngine;

public static class LookingHelpers
{
    public static void MakeThemAllLookIntensely(NPC target, params NPC[] lookers)
    {
        for (int i = 0; i < lookers.Length; i++)
        {
            if (lookers[i] != null && lookers[i] != target)
            {
                lookers[i].LookIntenselyAt(target);
            }
        }
    }

    public static void MakeThemAllLookIntensely(Transform target, params NPC[] lookers)
    {
        for (int i = 0; i < lookers.Length; i++)
        {
            if (lookers[i] != null)
            {
                lookers[i].LookIntenselyAt(target);
            }
        }
    }

    public static void StopLookingIntensely(params NPC[] lookers)
    {
        for (int i = 0; i < lookers.Length; i++)
        {
            if (lookers[i] != null)
            {
                lookers[i].LookStopIntense();
            }
        }
    }
}

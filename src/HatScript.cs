/*
 * Base hat behaviour: spawn hooks that do nothing and an action that ends at once.
 */
using UnityEngine;
using System;

public class HatScript : MonoBehaviour
{
    protected NPC npc;
    protected Transform target;
    protected Action<NPC, int> OnActionEnd;
    protected bool hasCallback;

    public virtual void OnSpawn(Piku piku) { }
    public virtual void OnDespawn(Piku piku) { }

    public virtual void LaunchAction(NPC npc = null, Transform target = null, Action<NPC, int> OnActionEnd = null)
    {
        // Without a callback there is nothing to report. Otherwise the callback runs at once with
        // 0, so hats without an action still complete the caller's flow.
        if (OnActionEnd == null)
            return;
        OnActionEnd(npc, 0);
    }
}

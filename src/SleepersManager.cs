/*
 * Holds sleeping NPCs and wakes each one once it should move. Update checks them at most every 0.1
 * s, and CheckSleepers() with no argument checks immediately. Every sleeper that passes the test
 * is woken and removed. The singleton is created on first access. The component disables itself
 * while the list is empty and re-enables when a sleeper registers.
 */
using System.Collections.Generic;
using UnityEngine;

public class SleepersManager : MonoBehaviour
{
    private float TimeStarted;

    List<NPC> Sleepers = new List<NPC>(32);

    float LoopDuration = 0.1f;

    #region Singleton
    private static SleepersManager _S = null;

    public static SleepersManager S
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed instance as missing, so a new
            // GameObject is created in that case too.
            if (!_S)
            {
                GameObject SM = new GameObject("SleepersManager", typeof(SleepersManager));
                _S = SM.GetComponent<SleepersManager>();
            }
            return _S;
        }
    }

    #endregion

    public void RegisterSleeper(NPC npc)
    {
        Sleepers.Add(npc);
        // Re-enabling restarts Update, which disabled itself when the list emptied.
        this.enabled = true;
    }

    void Update()
    {
        if (Sleepers.Count == 0)
        {
            this.enabled = false;
            return;
        }
        else
        {
            CheckSleepers(false);
        }
    }

    public void CheckSleepers(bool forceCheck = true)
    {
        // Throttle example: after a check at time 3.00, checks that are not forced are skipped
        // until 3.10.
        if (!forceCheck && TimeStarted + LoopDuration > Time.time) return;
        TimeStarted = Time.time;

        if (Sleepers.Count == 0) return;
        // The loop runs backward so that RemoveAt in WakeSleepers does not skip the next entry.
        for (int i = Sleepers.Count - 1; i >= 0; i--)
        {
            if (!ShouldBeWokenUp(Sleepers[i])) continue;

            WakeSleepers(i);
        }
    }

    void WakeSleepers(int index)
    {
        Sleepers[index].Sleep_WakeUp();
        Sleepers.RemoveAt(index);
    }

    bool ShouldBeWokenUp(NPC npc)
    {
        // NPCs that cannot sleep are woken straight away.
        if (!npc.canSleep) return true;

        //If it has a custom bounds
        if (npc.hasCustomBounds && npc.customBounds.visibilityRenderer && npc.customBounds.visibilityRenderer.isVisible) return true;

        //Check if the NPC is visible
        if (npc.bodyRenderer.isVisible) return true;
        //If it is, start movement

        //If the Piku Cam is close to the NPC, oif so; enable its movement
        if (Vector2.Distance(npc.bodyTransform.position, LevelSpecific.S.PikuCam.camRig.position) < LevelSpecific.S.PikuCam.maxCircleRadius + 6.5f) return true;


        // Reaching this line means the NPC is not visible and is at least maxCircleRadius plus 6.5
        // units from the camera rig, so it stays asleep.
        return false;
    }
}

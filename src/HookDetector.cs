/*
 * Tracks hooks whose colliders enter this trigger, looked up by collider hash in
 * LevelSpecific.S.hookInScene. Each frame it picks the best hook, but only while Piku is jumping
 * or falling under player input and is neither rolling nor hooked. The current hook's isSelected
 * counter is incremented on selection and decremented when the hook is replaced, dropped or
 * closed. When the list empties, Close clears everything and disables the component. GetBestHook
 * gives callers the same choice plus a free leg.
 */
using System.Collections.Generic;
using UnityEngine;

public class HookDetector : MonoBehaviour
{
    private Hook currentHook;
    private Hook tmp_HookSearch;

    public Piku piku;

    private Vector2 originPoint;
    private Vector2 hookPoint;


    List<Hook> hooks = new List<Hook>(8);
    private RaycastHit2D[] hookRay = new RaycastHit2D[1];

    public void OnTriggerEnter2D(Collider2D collision)
    {

        if (!LevelSpecific.S.hookInScene.TryGetValue(collision.GetHashCode(), out tmp_HookSearch))
            return;

        hooks.Add(tmp_HookSearch);
        // Enabling Update here makes the choice be recomputed after any change to the list.
        this.enabled = true;
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (!LevelSpecific.S.hookInScene.TryGetValue(collision.GetHashCode(), out tmp_HookSearch))
            return;

        hooks.Remove(tmp_HookSearch);
        this.enabled = true;
    }

    public void Open()
    {
        this.enabled = true;
        Update();
    }

    public void Close()
    {
        if (currentHook)
            currentHook.isSelected--;

        currentHook = null;
        hooks.Clear();
        this.enabled = false;
    }

    private void Update()
    {
        if (hooks.Count == 0)
        {
            Close();
            return;
        }


        int closestHookIndex = CheckForClosestHook();
        if (closestHookIndex >= 0)
        {
            if (!currentHook)
            {
                currentHook = hooks[closestHookIndex];
                // Each increment is paired with one decrement, in the swap below, in the drop
                // branch or in Close.
                currentHook.isSelected++;
                return;
            }

            else if (currentHook != hooks[closestHookIndex])
            {
                currentHook.isSelected--;
                currentHook = hooks[closestHookIndex];
                currentHook.isSelected++;
                return;
            }
        }

        else if (currentHook)
        {
            currentHook.isSelected--;
            currentHook = null;
        }
    }

    private int CheckForClosestHook()
    {
        if (piku.state_Movement != NPC.movementEnum.Jump && piku.state_Movement != NPC.movementEnum.Fall)
            return -1;

        if (piku.behaviourState != NPC.behaviourEnum.PlayerInput)
            return -1;

        if (piku.isRolling)
            return -1;

        if (piku.isHooked)
            return -1;

        originPoint = piku.bodyTransform.position;
        // The origin is shifted 3 units in the direction of travel to favour hooks ahead. With
        // Piku at x = 10 moving right, the origin is x = 13, so a hook at x = 12 (distance 1)
        // beats one at x = 8 (distance 5).
        originPoint.x += 3 * Mathf.Sign((float)piku.velocityDirection);

        int closestHookIndex = -1;
        float bestSqrDist = float.PositiveInfinity;

        for (int i = 0; i < hooks.Count; i++)
        {
            hookPoint = hooks[i].collido.bounds.center;

            // Hooks whose centre is more than one unit below the body are ignored.
            if (hookPoint.y < piku.bodyTransform.position.y - 1)
                continue;

            float sqrDist = Vector2.SqrMagnitude((Vector2)piku.bodyTransform.position - hookPoint);

            // 81 is 9 squared, so hooks 9 or more units from the body itself are dropped. This
            // range is measured from the body, not from the shifted origin.
            if (sqrDist >= 81f)
                continue;

            sqrDist = Vector2.SqrMagnitude(originPoint - hookPoint);

            if (sqrDist >= bestSqrDist)
                continue;

            // The ground linecast runs last, only for hooks that are already the closest so far. A
            // hit means ground blocks the way.
            if (Physics2D.LinecastNonAlloc(piku.bodyTransform.position, hookPoint, hookRay, Layers.Bitwise.Ground) > 0)
                continue;

            bestSqrDist = sqrDist;
            closestHookIndex = i;
        }

        return closestHookIndex;
    }

    /// <summary>
    /// Returns false when there are no hooks, no free leg in the velocity direction, or no valid
    /// hook. leg may already be overwritten when it returns false.
    /// </summary>
    public bool GetBestHook(ref Hook hook, ref Leg leg)
    {
        if (hooks.Count == 0)
            return false;

        leg = piku.legSystem.GetFirstAvailableLeg((direction)piku.velocityDirection);
        if (leg == null)
            return false;

        int index = CheckForClosestHook();

        if (index < 0)
            return false;

        hook = hooks[index];
        return true;            
    }
}

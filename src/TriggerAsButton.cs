/*
 * Turns the button on when a chosen collider enters or leaves the box across a chosen side. The
 * target is CustomTarget when set, otherwise any collider that counts as a Piku. detectionType
 * selects which of the two trigger handlers acts, and the side tests compare the hit's bounds
 * against the box's bounds; ALL fires with no test. Nothing here turns the button off.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class TriggerAsButton : BaseButton
{
    [AutoFind(typeof(BoxCollider2D))]
    public BoxCollider2D boxCollider;
    public SideEnum WhichSide;
    public Collider2D CustomTarget;
    [Space]
    public TriggerEnum detectionType = TriggerEnum.OnExit;
    public enum SideEnum
    {
        UP,
        DOWN,
        LEFT,
        RIGHT,
        ALL
    }
    public enum TriggerEnum
    {
        OnEnter,
        OnExit
    }
    /// <summary>
    /// In exit mode the hit must be fully beyond the chosen edge. Example: box y 0 to 2; leaving
    /// with y 2.1 to 3 satisfies UP, while leaving sideways at y 0.5 to 1.5 does not.
    /// </summary>
    public void OnTriggerExit2D(Collider2D hit)
    {
        if (detectionType == TriggerEnum.OnExit && (CustomTarget == null ? hit.IsPiku() : hit == CustomTarget))
        {
            switch (WhichSide)
            {
                case SideEnum.UP:
                    if (hit.bounds.min.y > boxCollider.bounds.max.y)
                        TurnIt_ON();
                    break;
                case SideEnum.DOWN:
                    if (hit.bounds.max.y < boxCollider.bounds.min.y)
                        TurnIt_ON();
                    break;
                case SideEnum.LEFT:
                    if (hit.bounds.max.x < boxCollider.bounds.min.x)
                        TurnIt_ON();
                    break;
                case SideEnum.RIGHT:
                    if (hit.bounds.min.x > boxCollider.bounds.max.x)
                        TurnIt_ON();
                    break;
                case SideEnum.ALL:
                    TurnIt_ON();
                    break;
            }
        }
    }
    /// <summary>
    /// In enter mode the hit only has to stick out past the chosen edge; with UP on a box y 0 to 2,
    /// a hit spanning 1.5 to 2.5 fires because 2.5 &gt; 2.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D hit)
    {
        if (detectionType == TriggerEnum.OnEnter && (CustomTarget == null ? hit.IsPiku() : hit == CustomTarget))
        {
            switch (WhichSide)
            {
                case SideEnum.UP:
                    if (hit.bounds.max.y > boxCollider.bounds.max.y)
                        TurnIt_ON();
                    break;
                case SideEnum.DOWN:
                    if (hit.bounds.min.y < boxCollider.bounds.min.y)
                        TurnIt_ON();
                    break;
                case SideEnum.LEFT:
                    if (hit.bounds.min.x < boxCollider.bounds.min.x)
                        TurnIt_ON();
                    break;
                case SideEnum.RIGHT:
                    if (hit.bounds.max.x > boxCollider.bounds.max.x)
                        TurnIt_ON();
                    break;
                case SideEnum.ALL:
                    TurnIt_ON();
                    break;
            }
        }
    }
    public void OnDrawGizmos()
    {
        // Alpha 0.3 keeps the cube translucent in the scene view.
        Color labelColor = Color.yellow;
        labelColor.a = .3f;
        Gizmos.color = labelColor;
        // No box is drawn until boxCollider is assigned.
        if (boxCollider != null)
            Gizmos.DrawCube(boxCollider.bounds.center, boxCollider.size);
    }
}

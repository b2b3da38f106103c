/*
 * Makes a cactus that reacts when the player character (Piku) touches it. It surprises its face,
 * knocks the player away horizontally and drops its own collider for a short cooldown, which
 * Update ends by re-enabling the collider. Targeting events from the action module make the face
 * look at or stop looking at the targeting NPC.
 */
using UnityEngine;

public class NewCactus : MonoBehaviour
{
    public ActionModule actionModule;
    public NewFace face;
    
    public bool         IsInCollision;
    public Collider2D   collido;
    public float        CollisionJumpForce  = 20;
    /// <summary>
    /// The start time far in the past means the timer counts as finished before Start runs.
    /// </summary>
    public Timer        CollisionTimer      = new Timer()       {   duration = 0.5f, startTime = -100 };
    
    // Start is called before the first frame update
    void Start()
    {
        actionModule.Event_OnTargeted   += LookAtIntense;
        actionModule.Event_OnUntargeted += StopLookAt;
        CollisionTimer.Start(true);
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Contacts during the cooldown are ignored.
        if (!CollisionTimer.IsDone()) { return; }
        if (collision.collider.IsPiku()) {
            // Disabling the collider lets the player leave, and the timer times how long it stays
            // off.
            IsInCollision = true; collido.enabled = false; CollisionTimer.Start(true);
            face.ActWithTimer(expressionEnum.surprised, 0.5f);
            if (LevelSpecific.S.lastAskedPiku.bodyTransform.position.x < transform.position.x) {
                // Impulse scaled by the body's mass changes velocity by CollisionJumpForce (20 by
                // default), whatever the mass. It pushes away from the cactus's side.
                LevelSpecific.S.lastAskedPiku.bodyRb.AddForce(new Vector2(-CollisionJumpForce * LevelSpecific.S.lastAskedPiku.bodyRb.mass, 0), ForceMode2D.Impulse);
            } else {
                LevelSpecific.S.lastAskedPiku.bodyRb.AddForce(new Vector2(CollisionJumpForce * LevelSpecific.S.lastAskedPiku.bodyRb.mass, 0), ForceMode2D.Impulse);
            }
        }
    }
    public void Update()
    {
        // Re-enables the collider once the cooldown ends after a hit.
        if (IsInCollision && CollisionTimer.IsDone()) { collido.enabled = true; IsInCollision = false; }
    }
    #region Utils
    public void LookAtIntense(Transform target)
    {
        face.LookIntense(target);
    }
    public void LookAtIntense(NPC npc, int param)
    {
        LookAtIntense(npc.bodyTransform);
    }
    public void LookAtPassive(NPC npc, int param)
    {
        LookAtPassive(npc.bodyTransform);
    }
    public void LookAtPassive(Transform target)
    {
        face.LookPassively(target);
    }

    public void StopLookAt(Transform target)
    {
        face.StopLookingAt(target);
    }
    public void StopLookAt(NPC npc, int param)
    {
        face.StopLookingAt(npc.bodyTransform);
    }
    #endregion
}

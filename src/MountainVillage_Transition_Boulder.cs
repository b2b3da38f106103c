/*
 * Runs a boulder's one-time fall, saved under the "SWAMP_Boulder" flag. If the flag is already
 * set, the boulder is removed on load. Otherwise, collido entering the trigger sets the flag and
 * enables Update, which destroys the boulder with a sound once its vertical velocity exceeds
 * 0.075.
 */
using UnityEngine;
using Pikuniku.Persistence;

public class MountainVillage_Transition_Boulder : MonoBehaviour
{
    public Rigidbody2D rb;
    public Collider2D collido;
    public Transform donePosition;
    bool isDone;

    public SFX_Object SFX_OnFall;

    void Start ()
    {
        isDone = DataManager.Get<bool>("SWAMP_Boulder");
        if (isDone)
        {
            rb.position = donePosition.position;
            Destroy(gameObject);
        }
        else
        {
            // Disable the script if the Boulder is not done. Otherwise it will always check for it.
            enabled = false;
        }
    }

    /// <summary>
    /// This still runs while Start has disabled the script, because Unity sends trigger messages to
    /// disabled behaviours.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (isDone)
            return;

        if (collision != collido)
            return;

        isDone = true;
        DataManager.Set("SWAMP_Boulder", true);
        enabled = true;
        return;
    }

    void Update()
    {
        if (rb.velocity.y <= 0.075f)
            return;
        Vector2 point = LevelSpecific.S.PikuCam.camRect.center + MathHelpers.ClosestPointOnCircle(LevelSpecific.S.PikuCam.camRect.center, LevelSpecific.S.PikuCam.minCircleRadius * 0.5f, rb.position);
        GameManager.SoundSystem.PlayW_SFX(SFX_OnFall, point);
        Destroy(gameObject);
    }
}

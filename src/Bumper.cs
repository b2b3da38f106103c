/*
 * A trigger pad that launches Piku along its local right axis and squashes a blend shape. On entry
 * it writes its own id into the Piku's lastBumper. It then either steers the body down a straight
 * path for LockDistance units in a coroutine, or applies an impulse along up when LockDistance is
 * 0 or less. A Timer holds the shape closed for 0.2 s and Update reopens it. The component
 * disables itself once the shape is back at 100 and no steering coroutine is running.
 */
using System.Collections;
using RoboRyanTron.Unite2017.Events;
using UnityEngine;
using UnityEngine.Events;

public class Bumper : MonoBehaviour
{
    public float force = 40f;
    public float LockDistance = 10f;

    public SkinnedMeshRenderer smr;
    public bool action;
    public ParticleSystem particle;
    private Transform selfTransform;
    /// <summary>
    /// A per-instance id from GetHashCode. Each coroutine stops steering when the Piku's lastBumper
    /// no longer equals it, which lets a newer bumper take over.
    /// </summary>
    private int bumperID;

    public SFX_Object sfx;

    [Space] public RumbleAsset rumbleAsset;
    public float rumbleDuration;

    #region Timer

    private Timer openTimer = new Timer();

    #endregion

    #region methods

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + transform.right * LockDistance);
    }

    private void Start()
    {
        selfTransform = transform;
        bumperID = GetHashCode();

        // A weight of 100 is the resting open shape. Warp pulls it toward 0 while the timer runs.
        smr.SetBlendShapeWeight(0, 100f);

        openTimer.duration = -5f;
        openTimer.Start(true);
    }

    private void OnTriggerEnter2D(Collider2D hit)
    {
        if (!hit.IsPiku()) return;
        // The bump is applied to lastAskedPiku, not to the object that owns the collider.
        if (LevelSpecific.S.lastAskedPiku.isDead) return;
        Bumping(LevelSpecific.S.lastAskedPiku);
    }

    public void Bumping(Piku piku)
    {
        enabled = true;
        piku.lastBumper = bumperID;
        piku.Jump(0f, false);
        piku.Act(expressionEnum.surprised, .25f);

        if (LockDistance > 0f)
            StartCoroutine(_CorrectTrajectory(piku));
        else
            piku.bodyRb.AddForce(selfTransform.up * force, ForceMode2D.Impulse);

        particle.Emit(10);
        openTimer.duration = 0.2f;
        openTimer.Start(true);

        GameManager.SoundSystem.PlayW_SFX(sfx, selfTransform.position);

        if(rumbleAsset)
            PlayerManager.S.GetPlayer(piku.PlayerID).Vibrate_OneShot(rumbleAsset, rumbleDuration);
    }

    public void Update()
    {
        // The component stays enabled until Warp reports the shape settled and currentlyActive is
        // 0. Because of the &=, Update never turns the component back on; only Bumping does that.
        enabled &= (!Warp() || currentlyActive != 0);
    }

    public bool Warp()
    {
        if (!openTimer.IsDone())
        {
            // Closing lerps at 40 × deltaTime, twice the reopening rate. At 60 fps each frame
            // covers about 2/3 of the remaining gap while closing and about 1/3 while reopening.
            smr.SetBlendShapeWeight(0, Mathf.Lerp(smr.GetBlendShapeWeight(0), 0f, Time.deltaTime * 40f));
        }
        else
        {
            smr.SetBlendShapeWeight(0, Mathf.Lerp(smr.GetBlendShapeWeight(0), 100f, Time.deltaTime * 20f));
            // Above 99.5 the weight snaps to exactly 100 and Warp reports done.
            if (smr.GetBlendShapeWeight(0) > 99.5f)
            {
                smr.SetBlendShapeWeight(0, 100f);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Number of _CorrectTrajectory coroutines running. While it is above 0, Update keeps the
    /// component on.
    /// </summary>
    private int currentlyActive;

    private IEnumerator _CorrectTrajectory(Piku piku)
    {
        currentlyActive++;
        piku.bodyRb.velocity = selfTransform.right * force;
        // lerpOnStart is how far along the path the body already is: LockDistance minus its
        // distance to the end point, clamped at 0. With LockDistance 10 and the body 2 units from
        // the end, it is 8, so the body is placed 8 units out and the loop starts at i = 8.
        float lerpOnStart = Mathf.Clamp(LockDistance - Vector2.Distance(piku.bodyRb.position, selfTransform.position + selfTransform.right * LockDistance), 0f, Mathf.Infinity);
        piku.bodyRb.MovePosition(selfTransform.position + selfTransform.right * lerpOnStart);
        yield return Yields.WaitForFixedUpdate;
        // i grows by force × fixedDeltaTime each physics step. With the defaults, 40 × 0.02 = 0.8,
        // so a full 10-unit lock from 0 takes 13 steps.
        for (float i = lerpOnStart; i < LockDistance; i += force * Time.fixedDeltaTime)
        {
            if (piku.lastBumper != bumperID)
                break;

            Vector2 nextPos = Vector2.Lerp(selfTransform.position, selfTransform.position + selfTransform.right * LockDistance, i / LockDistance);
            // Each step moves the body only halfway toward the path point.
            piku.bodyRb.MovePosition(Vector2.Lerp(piku.bodyRb.position, nextPos, 0.5f));
            // 512 is the mask for layer 9. Contact with that layer ends the lock only once i is
            // past 3, so touching it near the pad is ignored.
            if (i > 3f && piku.bodyRb.IsTouchingLayers(512))
                break;
            yield return Yields.WaitForFixedUpdate;
        }

        // Full speed along the path is restored at the end, unless another bumper has claimed the
        // Piku or the body is touching layer 9.
        if (piku.lastBumper == bumperID && !piku.bodyRb.IsTouchingLayers(512))
            piku.bodyRb.velocity = selfTransform.right * force;

        currentlyActive--;
    }
    #endregion
}

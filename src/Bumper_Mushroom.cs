/*
 * An upward bumper. On Piku's trigger entry it claims the Piku through lastBumper and plays sound,
 * rumble, an AutoJuicer wiggle and a jump particle. It then either steers the body along its local
 * up axis for LockDistance units, or applies an impulse when LockDistance is 0 or less. It has no
 * blend-shape timer or Update, and its steering loop checks for layer contact from the very first
 * step.
 */
using System.Collections;
using RoboRyanTron.Unite2017.Events;
using UnityEngine;
using UnityEngine.Events;

[SelectionBase]
public class Bumper_Mushroom : MonoBehaviour
{
    public float LockDistance = 10f;
    public float force = 10f;
    /// <summary>
    /// Must be assigned in the Inspector, because Start does not fill it in.
    /// </summary>
    public Transform selfTransform;
    private int bumperID;

    public SFX_Object sfx;

    public AutoJuicer autoJuicer;

    [Header("Rumble")]
    public RumbleAsset Rumble_OnBump;
    public float Rumble_OnBumpDuration;

    public Vector2 wiggleAdd = new Vector2(.4f, .6f);
    public float wiggleSpeed = 1f;
    public float wiggleDuration = .5f;

    #region Methods

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + transform.up * LockDistance);
    }

    public void Start()
    {
        bumperID = GetHashCode();
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku()) return;
        if (LevelSpecific.S.lastAskedPiku.isDead) return;
        Bumping(LevelSpecific.S.lastAskedPiku);
    }

    public void Bumping(Piku piku)
    {
        enabled = true;
        piku.lastBumper = bumperID;
        piku.Jump(0f, false);
        piku.Act(expressionEnum.surprised, .25f);
        GameManager.SoundSystem.PlayW_SFX(sfx, selfTransform.position);

        //Rumble
        PlayerManager.S.GetPlayer(piku.PlayerID).Vibrate_OneShot(Rumble_OnBump, Rumble_OnBumpDuration);

        //Wiggle
        autoJuicer.Launch_Wiggle(wiggleAdd, wiggleSpeed, wiggleDuration);

        //Jump Particle
        ScreenEffects.S.LaunchJumpParticle(selfTransform.position + Vector3.up * 2.3f, Vector3.up, piku.bodyTransform.position.z);

        //Force or lock?
        if (LockDistance > 0f)
            StartCoroutine(_CorrectTrajectory(piku));
        else
            piku.bodyRb.AddForce(selfTransform.up * force, ForceMode2D.Impulse);
    }

    private int currentlyActive;

    private IEnumerator _CorrectTrajectory(Piku piku)
    {
        currentlyActive++;
        piku.bodyRb.velocity = selfTransform.up * force;
        // Progress along the up path. No MovePosition happens before the loop, so the body is not
        // snapped to this point; it is only pulled halfway toward each path point per step.
        float lerpOnStart = Mathf.Clamp(LockDistance - Vector2.Distance(piku.bodyRb.position, selfTransform.position + selfTransform.up * LockDistance), 0f, Mathf.Infinity);
        // With the default force of 10 and a 0.02 s fixed step, i grows by 0.2 per step, so a full
        // 10-unit lock takes 50 steps, about one second.
        for (float i = lerpOnStart; i < LockDistance; i += force * Time.fixedDeltaTime)
        {
            // Steering stops when another bumper claims the Piku or the body touches layer 9 (mask
            // 512), at any point along the path.
            if (piku.lastBumper != bumperID || piku.bodyRb.IsTouchingLayers(512))
                break;

            Vector2 nextPos = Vector2.Lerp(selfTransform.position, selfTransform.position + selfTransform.up * LockDistance, i / LockDistance);
            piku.bodyRb.MovePosition(Vector2.Lerp(piku.bodyRb.position, nextPos, 0.5f));
            yield return new WaitForFixedUpdate();
        }

        // The final velocity along up is set only if this bumper still owns the Piku and it is
        // clear of layer 9.
        if (piku.lastBumper == bumperID && !piku.bodyRb.IsTouchingLayers(512))
            piku.bodyRb.velocity = selfTransform.up * force;
        currentlyActive--;
    }
    #endregion
}

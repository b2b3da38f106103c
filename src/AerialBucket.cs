/*
 * Moves a bucket between a resting and a raised position by easing a RelativeJoint2D's linear
 * offset over a set duration, one physics step at a time. An ActionModule activation flips the
 * target direction, starts a sound, enables this component and disables the module. FixedUpdate
 * then steps a shared timer toward the target and reverses direction whenever ground is found just
 * ahead. On reaching either end it disables itself, re-enables the module and plays a stop sound.
 */
using UnityEngine;

public class AerialBucket : MonoBehaviour
{
    public bool isUp;

    public ActionModule am;
    public Transform transform_bucket;

    private Vector3 startPos;
    private Vector3 endPos;

    public float height = 5f;
    public float duration = 2f;
    private float currentTime;
    private float currentLerp;

    public RelativeJoint2D joint;
    public LineRenderer lr;

    public ParticleSystem particles_cross;
    public Transform transform_particles;

    public Transform[] raycastOrigins_UP;
    public Transform[] raycastOrigins_DOWN;
    private RaycastHit2D[] rayHit = new RaycastHit2D[1];

    public Transform line_start;
    public Transform line_end;

    public SFX_Object SFX_OnUp;
    public SFX_Object SFX_OnDown;
    public SFX_Object SFX_OnStop;
    private SoundSystem_SFXPlayer SP;

    private void Start()
    {
        am.Event_Activation += OnActivation;

        // The resting offset comes from the joint as placed in the scene, and the raised one is
        // height units above it, so with height 5 the bucket travels from start to start + (0, 5).
        startPos = joint.linearOffset;
        endPos = startPos + Vector3.up * height;
    }

    private void FixedUpdate()
    {
        // The block check runs before the timer moves, so a blocked bucket turns back on this same
        // step. The timer keeps its value, so the bucket retraces its path rather than jumping.
        if (CheckRaycasts())
        {
            isUp = !isUp;
        }

        // The fraction uses the timer before this step's change: for example, currentTime 1 with
        // duration 2 gives 0.5, which is then eased by EaseInOutSine.
        currentLerp = currentTime / duration;
        if (isUp)
        {
            if (currentTime >= duration)
            {
                currentLerp = 1f;

                // Disabling the component stops FixedUpdate until OnActivation turns it back on,
                // and re-enabling the module allows the next activation.
                enabled = false;
                am.Enable();

                if (SP && SP.isPlaying)
                {
                    SP.Stop();
                }

                GameManager.SoundSystem.PlayW_SFX(SFX_OnStop, transform_bucket.position);
            }
            else
            {
                currentTime += Time.fixedDeltaTime;
            }
        }
        else
        {
            if (currentTime <= 0)
            {
                currentLerp = 0f;

                enabled = false;
                am.Enable();

                if (SP && SP.isPlaying)
                {
                    SP.Stop();
                }

                GameManager.SoundSystem.PlayW_SFX(SFX_OnStop, transform_bucket.position);
            }
            else
            {
                currentTime -= Time.fixedDeltaTime;
            }
        }

        joint.linearOffset = Vector2.Lerp(startPos, endPos, EasingFunction.EaseInOutSine(0f, 1f, currentLerp));
        // The cable's second point is placed along local up at the current distance between
        // line_start and line_end, so its length follows the bucket.
        lr.SetPosition(1, Vector2.up * Vector2.Distance(line_start.position, line_end.position));
    }

    private bool CheckRaycasts()
    {
        if (isUp)
        {
            for (int i = 0; i < raycastOrigins_UP.Length; i++)
            {
                // rayHit has one slot, so each cast reports at most one Ground hit. Upward casts
                // reach 1.5 units and downward casts reach 1 unit.
                if (Physics2D.RaycastNonAlloc(raycastOrigins_UP[i].position, Vector2.up, rayHit, 1.5f, Layers.Bitwise.Ground) > 0)
                {
                    transform_particles.position = new Vector3(rayHit[0].point.x, rayHit[0].point.y, transform_particles.position.z);
                    particles_cross.Play();
                    return true;
                }
            }
        }
        else
        {
            for (int i = 0; i < raycastOrigins_DOWN.Length; i++)
            {
                if (Physics2D.RaycastNonAlloc(raycastOrigins_DOWN[i].position, Vector2.down, rayHit, 1f, Layers.Bitwise.Ground) > 0)
                {
                    transform_particles.position = new Vector3(rayHit[0].point.x, rayHit[0].point.y, transform_particles.position.z);
                    particles_cross.Play();
                    return true;
                }
            }
        }
        return false;
    }

    public void OnActivation(NPC npc, int param = 0)
    {
        // The player returned here is kept in SP so FixedUpdate can stop the travel sound when the
        // bucket arrives.
        isUp = !isUp;
        SP = GameManager.SoundSystem.PlayW_SFX(isUp ? SFX_OnUp : SFX_OnDown, transform_bucket);
        enabled = true;
        am.Disable();
    }
}

/*
 * Plays a one-shot "corn gets eaten" animation as a state machine driven from Update. Launch
 * starts a randomized shake. The corn then detaches from its parent and flies to the mouth target
 * while turning, wiggling and shrinking. It stays hidden for 1–3 seconds, then is re-parented and
 * springs back to full scale. Shake, squash and drop effects go through the AutoJuicer wrapper.
 * Timing uses either absolute Time.time deadlines or an accumulated currentTime divided by a
 * duration. The component disables itself on RESTING, so Launch must turn it back on.
 */
using UnityEngine;

public class CornEater_Animation : MonoBehaviour
{
    [ReadOnlyAttribute]
    public CornAnimation_States currentState;
    public Transform transform_parent;
    public Transform transform_corn;
    public MeshRenderer meshRenderer_corn;
    public AutoJuicer autoJuicer_wrapper;
    public Transform mouthTarget;
    public ParticleSystem particles;
    public SFX_Object SFX_OnPick;

    private float duration_travelling = 0.5f;
    private float duration_shaking = 1f;
    private float duration_reapparition = 0.5f;
    private Vector3 wiggle_amplitude = new Vector3(0.1f, 0.1f, 0.1f);

    private float speed_rotation;

    private float currentTime;
    private float wiggle_duration = 0.5f;

    /// <summary>
    /// A Vector2, so the corn's z is dropped here; TRAVELLING copies z back from the live transform
    /// every frame.
    /// </summary>
    private Vector2 startPosition;
    private Vector3 targetPosition;
    private Quaternion startRotation;



    private Vector3 wiggleScale = Vector3.one;
    /// <summary>
    /// Absolute Time.time at which SHAKING and WAITING_FOR_APPARITION advance; a timestamp, not a
    /// state.
    /// </summary>
    private float nextState;

    public enum CornAnimation_States { RESTING, SHAKING, TRAVELLING, WAITING_FOR_APPARITION, REAPPARITION }

    public void Launch(Transform target)
    {
        // Only accepted from RESTING, so calls made while an animation is running are ignored.
        if (currentState != CornAnimation_States.RESTING) return;

        mouthTarget = target;
        // With duration_shaking 1, the corn shakes for 0.9–1.1 s before it is picked.
        nextState = Time.time + duration_shaking * UnityEngine.Random.Range(0.9f, 1.1f);
        currentState = CornAnimation_States.SHAKING;

        autoJuicer_wrapper.Launch_ConstantShake(0.05f, 0.05f);
        // Required because Update switches the component off whenever it sees RESTING.
        this.enabled = true;

    }

    private void Update()
    {
        switch (currentState)
        {
            case CornAnimation_States.RESTING:
                // Turning itself off stops per-frame work until the next Launch.
                this.enabled = false;
                break;

            case CornAnimation_States.SHAKING:

                if (Time.time >= nextState)
                {
                    //SWITCH TO TRAVEL
                    autoJuicer_wrapper.Kill_ConstantShake();

                    //detach from map
                    transform_corn.parent = null;

                    //load stretching anim
                    autoJuicer_wrapper.Launch_Wiggle(wiggle_amplitude, 1f, wiggle_duration, AutoJuicer.EasingTypes.LINEAR);
                    //load down anim
                    autoJuicer_wrapper.Launch_Position(Vector3.down * 0.1f, 0.3f, AutoJuicer.EasingTypes.CUBIC_OUT);

                    particles.Play();

                    currentTime = 0;
                    // Travel interpolates from the corn's world pose at the moment it was
                    // detached.
                    startPosition = transform_corn.position;
                    startRotation = transform_corn.rotation;

                    currentState = CornAnimation_States.TRAVELLING;

                    if (SFX_OnPick)
                    GameManager.SoundSystem.PlayW_SFX(SFX_OnPick, transform_corn.position, 1);
                }
                break;

            case CornAnimation_States.TRAVELLING:

                // lerp is computed before currentTime advances, so the first travel frame uses 0
                // and the switching frame uses a value of 1 or just above.
                float lerp = currentTime / duration_travelling;
                // Lerp position
                if (lerp >= 1f)
                {
                    currentState = CornAnimation_States.WAITING_FOR_APPARITION;
                    meshRenderer_corn.enabled = false;
                    // The corn is hidden for a random 1–3 s before it reappears.
                    nextState = Time.time + UnityEngine.Random.Range(1f, 3f);
                }
                else
                {
                    currentTime += Time.deltaTime;
                }



                targetPosition = Vector2.Lerp(startPosition, mouthTarget.position, EasingFunction.EaseOutSine(0.0f, 1.0f, lerp));
                // The 2D interpolation loses depth, so the corn's current z is restored before
                // writing the position.
                targetPosition.z = transform_corn.position.z;
                transform_corn.position = targetPosition;

                // Lerp rotation
                transform_corn.rotation = Quaternion.Lerp(startRotation, Quaternion.LookRotation(Vector3.forward, mouthTarget.position - transform_corn.position), EasingFunction.EaseOutQuad(0.0f, 1.0f, lerp));

                // Shrink stuff
                if (lerp <= 0.5f)
                {
                    // In the first half the wiggle grows with lerp. For example, at lerp 0.25 the
                    // x scale swings by ±0.05 (0.25·2·0.1) around 1, with y out of phase via
                    // cosine.
                    wiggleScale.x = 1 + Mathf.Sin(currentTime * 25) * (lerp * 2 * wiggle_amplitude.x);
                    wiggleScale.y = 1 + Mathf.Cos(currentTime * 25) * (lerp * 2 * wiggle_amplitude.y);
                }
                else
                {
                    // The second half remaps lerp 0.5–1 to 0–1 and eases the x/y scale from 1 down
                    // to 0. For example, lerp 0.75 maps to an eased input of 0.5.
                    wiggleScale.x = wiggleScale.y = Mathf.Lerp(1,0, EasingFunction.EaseInQuad(0, 1, (lerp - 0.5f) * 2));
                }

                // wiggleScale.z is never changed from 1, so only x and y shrink.
                transform_corn.localScale = wiggleScale;
                break;

            case CornAnimation_States.WAITING_FOR_APPARITION:

                if (Time.time >= nextState)
                {
                    currentState = CornAnimation_States.REAPPARITION;
                    currentTime = 0;
                    // Re-parenting and zeroing the local pose puts the corn back at its parent's
                    // origin, at zero scale so it can grow back.
                    transform_corn.parent = transform_parent;
                    transform_corn.localScale = Vector3.zero;
                    transform_corn.localPosition = Vector3.zero;
                    transform_corn.localRotation = Quaternion.identity;
                    meshRenderer_corn.enabled = true;
                }




                break;
            case CornAnimation_States.REAPPARITION:

                float lerp_reapparition = currentTime / duration_reapparition;
                if (lerp_reapparition >= 1f)
                {
                    // Clamped so the final Spring evaluation lands exactly on the rest scale.
                    lerp_reapparition = 1f;
                    currentState = CornAnimation_States.RESTING;
                }
                else
                {
                    currentTime += Time.deltaTime;
                }


                // LerpUnclamped lets the spring curve overshoot past scale 1 before settling.
                transform_corn.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.Spring(0,1, lerp_reapparition ));
                break;
        }
    }


    public void Cancel()
    {
        // Once the corn has detached (TRAVELLING or later), the animation cannot be cancelled and
        // runs to the end.
        if (currentState != CornAnimation_States.SHAKING) return;

        autoJuicer_wrapper.Kill_ConstantShake();
        // The component stays enabled here; the next Update sees RESTING and disables it.
        currentState = CornAnimation_States.RESTING;
    }



}

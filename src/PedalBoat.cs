/*
 * Drives a rideable pedal boat that slides horizontally between two limit transforms, hops along a
 * jump curve and spins its pedals in step with its speed. When the action module fires, the _Enter
 * coroutine moves a two-legged NPC onto the seat in timed stages, pins its feet to the pedal foot
 * targets and joins its body with a FixedJoint2D, then hands control over. Update copies the
 * rider's axis and jump button into shared fields. FixedUpdate turns those fields into a velocity
 * that reaches the target position in one physics step. OnHit and Eject undo the mount: OnHit
 * flings the rider off, and Eject lets it hop away.
 */
using Rewired;
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;
public class PedalBoat : Vehicle
{
    [Space]
    public bool active;

    private float movement;
    /// <summary>
    /// Smoothed throttle, eased toward axisHorizontal every physics step; it scales both the
    /// horizontal travel and the pedal spin, so a negative value pedals backwards.
    /// </summary>
    [Range(-1f, 1f)]
    public float speedLerp;

    public float maxSpeed = 10f;
    public float helixSpeed = 360f;
    public float pedalSpeed = 360f;
    /// <summary>
    /// Half-width in degrees of the window that is re-centred on the pedal angle after each tick
    /// sound; the first window is -40 to 40, and later ones span 90 either side.
    /// </summary>
    private float pedal_rotOffset = 90f;
    private float pedal_rotMin = -40f;
    private float pedal_rotMax = 40f;
    public float accelerationMultiplier = 3f;
    private Vector3 pedalRotation;
    private Vector3 helixRotation;
    public Transform limit_start;
    public Transform limit_end;

    [Space]
    [Header("REFERENCES")]
    public Transform transform_pedalWrapper;
    public Transform transform_pedal_L;
    public Transform transform_footTarget_L;
    public Transform transform_pedal_R;
    public Transform transform_footTarget_R;
    public Transform transform_seat;
    public Transform transform_centerOfMass;
    public FixedJoint2D joint;
    public AutoJuicer autoJuicer;
    private TwoLeggedNPC npc;

    /// <summary>
    /// Sampled at jump progress 0 to 1 and multiplied by jump_height; the result is an offset above
    /// startPos.y.
    /// </summary>
    public AnimationCurve jump_curve;
    public float jump_height = 5f;
    public float jump_duration = 1.1f;
    [HideInInspector]
    public Vector2 startPos;

    public bool useNPCInputs = true;

    public bool canBeControlled = true;
    private bool inTransition;
    public Collider2D targetCollider;
    public bool isHit;
    public Collider2D selfCollider;

    #region Step 4 : Refactor
    /// <summary>
    /// Z of the far leg before _Enter moved it onto the pedal plane, kept so Eject can put it back.
    /// </summary>
    private float legZpos;
    #endregion Step 4 : Refactor

    [Space]
    public SFX_Object SFX_Jump;
    public SFX_Object SFX_PedalTick;

    private bool requestOut;
    /// <summary>
    /// Set in Update from the rider's button and consumed in FixedUpdate, so a press is not lost
    /// between the two loop rates.
    /// </summary>
    private bool jumpRequested;
    public bool isJumping;
    private float jump_currentTime;
    void Start()
    {
        // The rest height for jumps is read once here, so the boat must sit at its ground height
        // when the scene starts.
        SetCenterOfMass();
        startPos = rb.position;
        actionModule.Event_Activation += ActionOn;
    }
    private void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform_centerOfMass.position, 0.3f);
    }

    public void ActionOn(NPC npc, int param = 0)
    {
        if (npc is TwoLeggedNPC) StartCoroutine(_Enter((TwoLeggedNPC)npc));
    }
    /// <summary>
    /// Each timed stage below runs for 0.2 s of fixed steps; with a 0.02 s fixed step that is ten
    /// frames. The rider's walking, kicking and custom behaviour are cleared first, and its body is
    /// made a trigger so it cannot collide with the boat while being placed.
    /// </summary>
    IEnumerator _Enter(TwoLeggedNPC npc)
    {
        inTransition = true;
        npc.CurrentVehicle = this;
        actionModule.enabled = false;
        npc.legSystem.KillKick();
        npc.legSystem.KillWalk();
        npc.legSystem.SetBend(true, false);
        npc.legSystem.SetFootBodyType(RigidbodyType2D.Dynamic, true);
        npc.CustomMove(null);
        npc.CustomBehavior(null);
        npc.bodyRb.velocity = Vector2.zero;
        npc.bodyRb.angularVelocity = 0f;
        npc.bodyCollider.isTrigger = true;
        npc.legSystem.Flip(1);

        #region Part 1 : Place Body


        Vector2 bodyPosOnStart = npc.bodyRb.position;
        float bodyRotOnStart = npc.bodyRb.rotation;
        for (float i = 0; i < 0.2f; i += Time.fixedDeltaTime)
        {
            npc.bodyRb.rotation = Mathf.LerpAngle(bodyRotOnStart, transform_seat.eulerAngles.z, EasingFunction.EaseOutBack(0, 1, i / 0.2f));
            // The body first rises to a hover point one unit plus its own height above the seat,
            // while its angle eases to the seat's angle with an overshoot.
            npc.bodyRb.position = Vector2.LerpUnclamped(bodyPosOnStart, transform_seat.position + transform_seat.up * (npc.bodyBounds.size.y + 1), EasingFunction.EaseOutQuad(0, 1, i / 0.2f));
            yield return Yields.WaitForFixedUpdate;
        }

        npc.bodyRb.rotation = transform_seat.eulerAngles.z;
        npc.bodyRb.position = transform_seat.position + transform_seat.up * (npc.bodyBounds.size.y + 1);
        bodyPosOnStart = npc.bodyRb.position;

        #endregion Part 1 : Place Body

        #region Part 2 : Place Legs
        // Snap the feet to the base.
        npc.legSystem.SetBend(false, false);
        npc.legSystem.SetFootBodyType(RigidbodyType2D.Kinematic, true);
        npc.legSystem.KillVelocity();

        for (int i = 0; i < npc.legSystem.legs.Length; i++)
        {
            // Foot physics is switched off so the scripted foot positions are not pulled back by
            // the rigidbodies.
            npc.legSystem.legs[i].footRb.simulated = false;
        }
        // Only the far leg (index 1) is moved in depth, to the right foot target's z; its old z is
        // kept in legZpos.
        Vector3 farLegPos = npc.legSystem.legs[1].selfTransform.position;
        legZpos = farLegPos.z;
        farLegPos.z = transform_footTarget_R.position.z;
        npc.legSystem.legs[1].selfTransform.position = farLegPos;

        Vector3 footPosL_onStart = npc.legSystem.legs[0].footTransform.position;
        Vector3 footPosR_onStart = npc.legSystem.legs[1].footTransform.position;

        float footLRot_onStart, footLRot = footLRot_onStart = npc.legSystem.legs[0].footTransform.eulerAngles.z;
        float footRRot_onStart, footRRot = footRRot_onStart = npc.legSystem.legs[1].footTransform.eulerAngles.z;
        for (float i = 0; i < 0.2f; i += Time.fixedDeltaTime)
        {
            // Feet move in x and y only and keep their own z, so the depth order of the two legs
            // stays as it was.
            Vector3 footPosL = Vector2.Lerp(footPosL_onStart, transform_footTarget_L.position, i / 0.2f);
            footPosL.z = footPosL_onStart.z;
            Vector3 footPosR = Vector2.Lerp(footPosR_onStart, transform_footTarget_R.position, i / 0.2f);
            footPosR.z = footPosR_onStart.z;
            footLRot = Mathf.LerpAngle(footLRot_onStart, transform_footTarget_L.eulerAngles.z, i / 0.2f);
            footRRot = Mathf.LerpAngle(footRRot_onStart, transform_footTarget_R.eulerAngles.z, i / 0.2f);

            npc.legSystem.legs[0].footTransform.eulerAngles = Vector3.forward * footLRot;
            npc.legSystem.legs[1].footTransform.eulerAngles = Vector3.forward * footRRot;
            npc.legSystem.legs[0].footTransform.position = footPosL;
            npc.legSystem.legs[1].footTransform.position = footPosR;


            npc.bodyRb.rotation = transform_seat.eulerAngles.z;
            // Meanwhile the body drops from the hover point to half its mesh height above the
            // seat, with a bounce.
            npc.bodyRb.position = Vector3.LerpUnclamped(bodyPosOnStart, transform_seat.position + transform_seat.up * npc.bodyMesh.sharedMesh.bounds.extents.y, EasingFunction.EaseOutBounce(0, 1, i / 0.2f));
            yield return Yields.WaitForFixedUpdate;
        }

        npc.legSystem.legs[0].baseTransform.localPosition = npc.legSystem.legs[0].basePosAtStart;
        npc.legSystem.legs[1].baseTransform.localPosition = npc.legSystem.legs[1].basePosAtStart;

        footLRot = transform_footTarget_L.eulerAngles.z;
        footRRot = transform_footTarget_R.eulerAngles.z;

        npc.legSystem.legs[0].footTransform.eulerAngles = Vector3.forward * footLRot;
        npc.legSystem.legs[1].footTransform.eulerAngles = Vector3.forward * footRRot;
        Vector3 footPosLo = transform_footTarget_L.position;
        footPosLo.z = footPosL_onStart.z;
        Vector3 footPosLr = transform_footTarget_R.position;
        footPosLr.z = footPosR_onStart.z;
        npc.legSystem.legs[0].footTransform.position = footPosLo;
        npc.legSystem.legs[1].footTransform.position = footPosLr;


        // Parent the feet to the foot targets which move with the vehicle. This is to avoid the feet being offsetted
        // due to the delay between the 2 position updates (Vehicle and Npc)
        npc.legSystem.legs[0].footTransform.parent = transform_footTarget_L;
        npc.legSystem.legs[1].footTransform.parent = transform_footTarget_R;

        npc.bodyRb.rotation = transform_seat.eulerAngles.z;
        npc.bodyRb.position = transform_seat.position + transform_seat.up * npc.bodyMesh.sharedMesh.bounds.extents.y;
        #endregion /Part 2 : Place Legs

        #region Part 3 : Join With Body
        npc.bodyTransform.parent = rb.transform;
        joint.connectedBody = npc.bodyRb;
        npc.bodyRb.velocity = Vector2.zero;
        npc.bodyRb.angularVelocity = 0f;
        joint.connectedAnchor = Vector2.zero;
        // The anchor is the body's offset from the boat at this moment, so the joint holds the
        // body where it was placed instead of pulling it elsewhere.
        joint.anchor = npc.bodyRb.position - rb.position;
        joint.enabled = true;
        // The body is made solid again only once it is held by the joint.
        npc.bodyCollider.isTrigger = false;
        #endregion /Part 3 : Join With Body

        active = true;

        npc.PlayerInput();

        UpdatePedalAndHelix();

        passenger = npc;
        enabled = true;
        inTransition = false;

        while (!requestOut && passenger == npc) yield return null;
    }

    private void Update()
    {
        CustomUpdate();
    }
    private void FixedUpdate()
    {
        CustomFixedUpdate(Time.fixedDeltaTime);
    }
    private void CustomFixedUpdate(float timeStep)
    {

        if(jumpRequested)
        {
            jumpRequested = false;
            // A new jump starts from the ground, or as a re-jump once the current jump is more
            // than 72.5% through; with jump_duration 1.1 that is after about 0.8 s.
            if(!isJumping || (jump_currentTime / jump_duration) > 0.725f)
            {
                jump_currentTime = 0;
                isJumping = true;
                GameManager.SoundSystem.PlayW_SFX(SFX_Jump, passengerSeat);
            }
        }

        float offset = 0;
        Vector2 position = rb.position;
        
        if (isJumping)
        {
            float t = jump_currentTime / jump_duration;
            if (t >= 1)
            {
                t = 1;
                isJumping = false;
            }
            else
            {
                jump_currentTime += timeStep;
            }

            offset = jump_curve.Evaluate(t) * jump_height;
            position.y = startPos.y + offset;
        }

        // With accelerationMultiplier 3 and a 0.02 s step, speedLerp closes 6% of the gap to the
        // stick each step; at full throttle the boat moves 10 × 1 × 0.02 = 0.2 units per step.
        speedLerp = Mathf.Lerp(speedLerp, axisHorizontal, timeStep * accelerationMultiplier);
        position.x += maxSpeed * speedLerp * timeStep;
        // Clamping uses the world x of the limit transforms, so limit_start must lie left of
        // limit_end.
        position.x = Mathf.Clamp(position.x,limit_start.position.x, limit_end.position.x);

        

        // Velocity is the gap to the target divided by the step, so the physics engine carries the
        // boat to the target position within one step.
        rb.velocity = (position - rb.position) * (1f / timeStep);
    }
    void CustomUpdate()
    {
        if (!canBeControlled) return;

        UpdatePedalAndHelix();
        if (useNPCInputs) UpdateInputs();
    }
    private void UpdateInputs()
    {
        //Check if there is a rider.
        if (!passenger)
        {
            if (Mathf.Abs(axisHorizontal) > 0)
            {
                // With no rider the axis decays toward zero each frame, so the boat coasts to a
                // stop instead of halting at once.
                axisHorizontal = Mathf.Lerp(axisHorizontal, 0, Time.deltaTime);
            }
            return;
        }

        axisHorizontal = passenger.axisHorizontal;
        if (passenger.buttonJump)
        {
            jumpRequested = true;
        }
    }
    private void UpdatePedalAndHelix()
    {
        // The pedals turn against the sign of speedLerp: at full throttle and a pedalSpeed of 360,
        // the angle falls by 360 degrees each second.
        pedalRotation.z -= Time.deltaTime * pedalSpeed * speedLerp;
        transform_pedalWrapper.localEulerAngles = pedalRotation;
        // Leaving the window plays one tick and re-centres the window 90 degrees either side; at
        // full throttle the first tick comes after 40 degrees and then one every 90 degrees, about
        // four per second.
        if(pedalRotation.z < pedal_rotMin || pedalRotation.z > pedal_rotMax)
        {
            GameManager.SoundSystem.PlayW_SFX(SFX_PedalTick, transform_pedalWrapper.position);

            pedal_rotMin = pedalRotation.z - pedal_rotOffset;
            pedal_rotMax = pedalRotation.z + pedal_rotOffset;
        }
        Vector2 dir = transform_seat.position - transform_pedal_L.position;
        // LookRotation with forward as the view axis points each pedal's up axis at the seat.
        transform_pedal_L.rotation = Quaternion.LookRotation(Vector3.forward, transform_seat.position - transform_pedal_L.position);
        dir = transform_seat.position - transform_pedal_R.position;
        transform_pedal_R.rotation = Quaternion.LookRotation(Vector3.forward, transform_seat.position - transform_pedal_R.position);
    }

    [Button]
    void SetCenterOfMass()
    {
        rb.centerOfMass = transform_centerOfMass.localPosition;
    }

    #region Step 4 : Refactor
    [Button]
    public void OnHit()
    {
        if (!passenger)
        {
            return;
        }

        selfCollider.enabled = false;
        isHit = true;
        TwoLeggedNPC npc = passenger as TwoLeggedNPC;
        joint.enabled = false;
        passenger.CurrentVehicle = null;
        passenger = null;

        #region Part 1 : Disjoin
        npc.legSystem.Regroup();
        npc.bodyRb.mass = 1f;
        #endregion /Part 1 : Disjoin

        #region Part 2 : Knockdown
        npc.CustomBehavior(null);
        npc.legSystem.SetFootBodyType(RigidbodyType2D.Dynamic, true);
        npc.legSystem.SetRigidbodiesSimulation(true);
        npc.transform.parent = null;
        npc.legSystem.SetBend(true, true);
        #endregion /Part 2 : Knockdown

        #region Part 3 : Launchpad
        npc.bodyRb.velocity = Vector2.zero;
        // Lerp(up, left, 0.5) is (-0.5, 0.5), so the impulse below is (-20, 20): a 45-degree throw
        // up and to the left.
        npc.OnKicked(null, npc.bodyBounds.center + Vector3.right * npc.bodyBounds.extents.x, Vector2.Lerp(Vector2.up, Vector2.left, 0.5f));
        npc.bodyRb.AddForce(Vector2.Lerp(Vector2.up, Vector2.left, 0.5f) * 40, ForceMode2D.Impulse);
        #endregion /Part 3 : Launchpad

        #region Step 7^ : Add Juice
        // The boat shakes and swings 90 degrees about z as the rider flies off.
        autoJuicer.Launch_Shake(0.3f, 0.3f, 0.5f, AutoJuicer.EasingTypes.CUBIC_OUT);
        autoJuicer.Launch_Rotation(Vector3.forward * 90, 0.65f, AutoJuicer.EasingTypes.ELASTIC_OUT);
        npc.Act(expressionEnum.surprised, 0.5f, true);
        #endregion /Step 7^ : Add Juice
    }
    /// <summary>
    /// Unlike OnHit, this keeps the boat collider on and restores the rider's legs to their walking
    /// layout before the rider hops off.
    /// </summary>
    public void Eject()
    {
        if (!passenger)
        {
            return;
        }

        TwoLeggedNPC npc = passenger as TwoLeggedNPC;
        joint.enabled = false;
        passenger.CurrentVehicle = null;
        passenger = null;

        #region Part 1 : Disjoin
        npc.legSystem.Regroup();
        npc.bodyRb.mass = 1f;
        #endregion /Part 1 : Disjoin

        #region Part 2 : Knockdown
        // The far leg returns to the depth saved in _Enter, then takes leg 0's local x and y,
        // mirrored in x.
        Vector3 pos = npc.legSystem.legs[1].selfTransform.position;
        pos.z = legZpos;
        npc.legSystem.legs[1].selfTransform.position = pos;
        Vector3 pos2 = npc.legSystem.legs[0].selfTransform.localPosition;
        pos2.x = -pos2.x;
        pos2.z = npc.legSystem.legs[1].selfTransform.localPosition.z;
        npc.legSystem.legs[1].selfTransform.localPosition = pos2;
        npc.legSystem.legs[0].baseTransform.localPosition = npc.legSystem.legs[0].basePosAtStart;
        npc.legSystem.legs[1].baseTransform.localPosition = npc.legSystem.legs[1].basePosAtStart;
        npc.CustomBehavior(null);
        npc.legSystem.SetFootBodyType(RigidbodyType2D.Dynamic, true);
        npc.legSystem.SetRigidbodiesSimulation(true);
        npc.transform.parent = null;
        npc.legSystem.SetBend(true, true);
        #endregion /Part 2 : Knockdown

        #region Part 3 : Launchpad
        npc.bodyRb.velocity = Vector2.zero;
        npc.Jump(3f, true, NPC.movementEnum.None);
        npc.ResetDepth();
        #endregion /Part 3 : Launchpad
    }
    #endregion /Step 4 : Refactor
}

/*
 * Drives a physics-based robot NPC whose body rigidbody carries two leg rigidbodies on slider
 * joints. Each frame Update clears inputs, then runs the current behavior delegate, which sets
 * axisHorizontal and buttonJump toward targetPos, and then the movement-state delegate (walk, jump
 * or fall), which keeps the body upright and switches states. FixedUpdate turns those inputs into
 * drag and acceleration forces. When the robot is off-screen and far from the camera rig it
 * freezes its physics, saves a state pack and registers with SleepersManager, and Sleep_WakeUp
 * restores that pack. Explode scatters the legs and saves state, and ResetAfterExplosion rebuilds
 * the robot from it.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class MayorRobot : NPC
{
    // Prefabs & References
    public Rigidbody2D[]    legs                    = new Rigidbody2D[2];
    public Collider2D[]     legsCollider            = new Collider2D[2];
    public SliderJoint2D[]  legsJoint               = new SliderJoint2D[2];
    public Transform        cover;
    public GameObject       particlesWrapper;

    // Audio
    [Space][Header("Audio")]
    public SFX_Object       SFX_RobotKicked;

    // Mouth
    [Header("Mouth")]
    public bool             ShouldAnimateMouth              = false;
    public float            mouthSpeed                      = 0.1f;
    public MeshRenderer     mouthRenderer;
    private Material        mouthMaterial;
    private Vector2         CurrentMouthOffset;

    // Modules
    [Header("Modules")]
    public MayorRobot_Alarm alarm;
    public LayerMask        AvoidanceLayer;

    // Code
    private float   acceleration            = 100f;
    private float   horizontalDrag          = 1000f;
    private float   clampedDrag;
    private float   difference;
    public float    speedMultiplier         = 1f;
    /// <summary>
    /// Kicks since the last complaint; it resets to zero each time the robot complains.
    /// </summary>
    private int     kickCount               = 0;
    private float   slopeAngle;
    private RaycastHit2D[]   teleportRay    = new RaycastHit2D[3];
    private float   wander_nextRefresh;
    private float   stickToPos_nextRefresh;

    // Fire
    private RaycastHit2D[]   resHit             = new RaycastHit2D[1];
    public LayerMask rayLayer                   = 2885376;
    private RaycastHit2D[]   rayStickToPos      = new RaycastHit2D[1];

    // Sleeping
    private movementEnum    Sleep_PrevMovement;
    /// <summary>
    /// State captured just before sleeping and applied again on wake. BehaviorStart_Follow also
    /// writes into it when called during sleep.
    /// </summary>
    private StatePack       Sleep_PrevStatePack;
    private bool            Sleep_WasKine;
    private bool            Sleep_LegsKineBeforeSleep;

    // Exploding
    public PhysicsMaterial2D    physMat_legs;
    public SFX_Object           SFX_Explosion;
    internal bool               hasExploded = false;
    /// <summary>
    /// Filled by Explode and read by ResetAfterExplosion, so the robot returns to its pre-explosion
    /// behavior.
    /// </summary>
    private StatePack           StateBeforeExplosion = new StatePack();

    public override void Start()
    {
        base.Start();
        // Moves the body's center of mass to the root transform's position, expressed in
        // body-local space.
        bodyRb.centerOfMass = bodyRb.transform.InverseTransformPoint(transform.position);
        mouthMaterial               = mouthRenderer.material;
        mouthRenderer.sharedMaterial= mouthMaterial;
    }
    
    private void    Movement()
    {
        // Drag proportional to the opposing x velocity, clamped to ±maxSpeed × speedMultiplier and
        // scaled by 1000.
        clampedDrag = Mathf.Clamp(-bodyRb.velocity.x, -maxSpeed * speedMultiplier, maxSpeed * speedMultiplier) * horizontalDrag;
        bodyRb.AddForce(Vector2.right * clampedDrag * Time.fixedDeltaTime);
        // Extra upward force while descending slows falls in proportion to downward speed.
        if (bodyRb.velocity.y < 0f) { bodyRb.AddForce(Vector2.up * Time.fixedDeltaTime * -bodyRb.velocity.y * 130f); }
        if (axisHorizontal != 0)
        {
            if (Mathf.Abs(bodyRb.velocity.x) < maxSpeed * speedMultiplier)
            {
                // Fraction of max speed already reached in the input direction; the sign flip
                // makes moving against the input negative, which strengthens the push. Example:
                // maxSpeed 4, x velocity 2, input 1 gives 0.5, so the push is 100 × 0.5 = 50. At
                // velocity −2 it is 100 × 1.5 = 150.
                difference = bodyRb.velocity.x / (maxSpeed * speedMultiplier);
                if (axisHorizontal < 0f) { difference = -difference; }
                // The added left × clampedDrag term cancels the drag applied above, so drag acts
                // only when no input is given or the robot is at max speed.
                bodyRb.AddForce(Vector2.right * acceleration * axisHorizontal * (1f - difference) + Vector2.left * clampedDrag * Time.fixedDeltaTime);
            }
        }
    }
    void            FixedUpdate()
    {
        if (!isSleeping) {
            Movement();
        }
    }
    void            Update()
    {
        // Inputs and speedMultiplier are cleared every frame, so behaviors must set them again
        // each frame or the robot coasts to a stop.
        ResetInputs();
        speedMultiplier = 1f;
        
        if (ShouldAnimateMouth) { AnimateMouth(); }
        if (BehaviorUpdate != null) { BehaviorUpdate(); }
        if (MovementUpdate != null) { MovementUpdate(); }

        // Changes direction only above 0.01 speed, so jitter near zero doesn't flip
        // velocityDirection.
        if (Mathf.Sign(bodyRb.velocity.x) != velocityDirection) 
        {
            if (Mathf.Abs(bodyRb.velocity.x) > 0.01f)
            {
                velocityDirection = (int)Mathf.Sign(bodyRb.velocity.x);
            }
        }
        // A forced orientation wins over the input direction when setting the facing.
        if ((int)forceOrientation != 0 && lastAxisHorizontal != (int)forceOrientation) {
            lastAxisHorizontal = (int)forceOrientation;
        } else
        if (Mathf.Sign(axisHorizontal) != lastAxisHorizontal && axisHorizontal != 0) { lastAxisHorizontal = (int)Mathf.Sign(axisHorizontal); }

        CheckForSleep();
        CheckForSleep();
    }

#region Feedback
    [Button(ButtonSizes.Small)]
    public override void    OnSpeechStart()
    {
        ShouldAnimateMouth = true;
        switch (CurrentExpression) {
            case expressionEnum.surprised :
            case expressionEnum.mad :
            case expressionEnum.excited :
                // Stronger shake for the agitated expressions, milder shake for all others.
                autoJuicer.Launch_ConstantShake(0.1f, 0.1f);
            break;
            default:
            autoJuicer.Launch_ConstantShake(0.075f, 0.075f);
            break;
        }
    }
    [Button(ButtonSizes.Small)]
    public override void    OnSpeechEnd()
    {
        ShouldAnimateMouth = false;
        autoJuicer.Kill_ConstantShake();
    }
    private void AnimateMouth()
    {
        // Scrolls the mouth texture horizontally, wrapping within [0, 1).
        CurrentMouthOffset.x = Mathf.Repeat(CurrentMouthOffset.x + Time.deltaTime * mouthSpeed, 1f);
        mouthMaterial.mainTextureOffset = CurrentMouthOffset;
    }
    public override void    OnKicked(NPC kicker, Vector2 kickPosition, Vector2 kickDirection)
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_RobotKicked, bodyTransform.position, 1f);
        kickCount++;
        // Every third kick launches the annoyed dialogue aimed at the kicker.
        if (kickCount >= 3) {
            DialogueManager.S.LaunchDialogue(robot_annoyedKick, this.dialogueModule, kicker, DialMove.None);
            kickCount = 0;
        }
    }

    private static readonly dialogueSegment robot_annoyedKick = new dialogueSegment("robotKick", dialogueType.Common);
    #endregion
#region Teleport
    public override void Teleport(Vector2 position, bool forceGround = true, bool setTargetPos = false) {
        int count = 0;
        bool validPosition = false;
        // Up to four tries, each casting 20 units down from a start 0, 1, 2 then 3 units above the
        // requested position.
        while (!validPosition && count < 4)
        {
            int size = Physics2D.RaycastNonAlloc(position + count * Vector2.up, -Vector2.up, teleportRay, 20, rayLayer);
            if (size > 0)
            {
                // When forced to the ground, the robot is placed 3 − extents.y above the hit
                // point. Otherwise it goes to the requested position, as long as the ray found
                // ground.
                Vector3 realPosition = forceGround ? (Vector3)(teleportRay[0].point + Vector2.up * (3 - bodyBounds.extents.y)) : (Vector3)position;
                // Moves the transform by the offset with z zeroed, so depth is kept.
                Vector3 diff = realPosition - bodyRb.transform.position;
                diff.z = 0;
              bodyRb.transform.position+=diff;
                
                bodyRb.velocity = Vector2.zero;
                if (forceGround) { MoveStart_Walk(); }
                else
                { MoveStart_Fall(); }
                // The target becomes the requested position, not the landing point.
                if (setTargetPos) { targetPos = position; }
                validPosition = true;
            } else {
                count++;
            }
        }
        if (!validPosition) { Debug.Log("Teleportation canceled for " + transform.name + " after " + count + " attempts"); }
    }
#endregion
#region Movement
    public override void    MoveStart_Walk(movementEnum prevState = movementEnum.None)
    {
        MovementUpdate          = WalkUpdate;
        currentMovementState    = movementEnum.Walk;
    }
    public void             WalkUpdate()
    {
        if (bodyCollider.Raycast(-bodyTransform.up, resHit, 4, rayLayer) > 0)
        {
            // Slope angle from the ground normal, negated when the normal leans the other way.
            slopeAngle = Mathf.Abs(Mathf.Atan2(resHit[0].normal.x, resHit[0].normal.y) * Mathf.Rad2Deg);
            if (Vector3.Cross(resHit[0].normal, Vector2.up).z > 0) { slopeAngle = -slopeAngle; }

            float diff = Mathf.DeltaAngle(bodyRb.rotation, 0f);
            // Proportional-derivative torque toward zero rotation keeps the robot upright while
            // grounded.
            bodyRb.AddTorque( (diff * 30 - bodyRb.angularVelocity) * 0.5f);
            if (buttonJump) {
                // A jump is only possible while the down ray finds ground.
                Jump(jumpPower, false, movementEnum.None);
            }
        }
        else { MoveStart_Fall(movementEnum.Walk); }
    }

    public override void    MoveStart_Jump(movementEnum prevState)
    {
        MovementUpdate          = JumpUpdate;
        currentMovementState    = movementEnum.Jump;
        // Uses temp_jumpHeight rather than a value passed to this method.
        ApplyJumpVelocity(temp_jumpHeight);
    }
    public void             JumpUpdate()
    {
        // Angle between the body's up vector and world up (the first Atan2 is 0). Correction uses
        // half the gain used when walking.
        float orientationDiff = Mathf.DeltaAngle(Mathf.Atan2(0, 1) * Mathf.Rad2Deg, Mathf.Atan2(bodyTransform.up.x, bodyTransform.up.y) * Mathf.Rad2Deg);
        bodyRb.AddTorque( (orientationDiff * 30 - bodyRb.angularVelocity) * 0.25f );
        if (bodyRb.velocity.y < 0f) {
            // Reaching the top of the arc switches to falling, and falling switches to walking
            // once ground is found.
            MoveStart_Fall(movementEnum.Jump);
        }
    }

    public override void    MoveStart_Fall(movementEnum prevState = movementEnum.None)
    {
        MovementUpdate          = FallUpdate;
        currentMovementState    = movementEnum.Fall;
    }
    public void             FallUpdate()
    {
        float diff = Mathf.DeltaAngle(bodyRb.rotation, 0f);
        bodyRb.AddTorque( (diff * 30 - bodyRb.angularVelocity) * 0.25f);
        Debug.DrawRay(bodyCollider.bounds.center, Vector3.down * 2.2f, Color.red);
        
        // Landing is detected with a 2.2-unit ray, shorter than the 4-unit ground ray used while
        // walking.
        if(bodyCollider.Raycast(Vector2.down, resHit, 2.2f, rayLayer) > 0)
        {
            MoveStart_Walk(movementEnum.Fall);
        }
    }

    public override void    Ragdoll()
    {
        // Clearing both delegates stops steering, but FixedUpdate still applies drag.
        MovementUpdate      = null;
        BehaviorUpdate      = null;
        currentMovementState= movementEnum.None;
        behaviourState      = behaviourEnum.None;
    }
    #endregion
#region Behaviors
    public override void WalkTo(Vector2 position, direction forceDirection = direction.none)
    {
        onTarget            = false;
        targetPos           = position;
        forceOrientation    = forceDirection;
        behaviourState      = behaviourEnum.StickToPos;
        BehaviorUpdate      = StickToPosUpdate;
        // The lambda reads the targetPos field when it runs, so replaying it walks to whatever
        // targetPos holds at that time.
        LastBehaviorAction          = () => WalkTo(targetPos, forceDirection);
    }
    public override void    BehaviorStart_Wander()
    {
         onTarget           = false;
        targetPos           = wanderRect.GetRandomPosition();
        forceOrientation    = direction.none;
        // A new random target every 2–7 s; the jump timer waits 2 s so the robot doesn't hop right
        // away.
        wander_nextRefresh  = Time.time + UnityEngine.Random.Range(2f, 7f);
        stickToPos_nextRefresh = Time.time + 2f;
        BehaviorUpdate      = WanderUpdate;
        behaviourState      = behaviourEnum.Wander;
        LastBehaviorAction      = BehaviorStart_Wander;
    }
    private void            WanderUpdate()
    {
        if(wander_nextRefresh < Time.time) {
            wander_nextRefresh      = Time.time + UnityEngine.Random.Range(2f, 7f);
            stickToPos_nextRefresh  = Time.time + 2f;
            onTarget                = false;
            targetPos               = wanderRect.GetRandomPosition();
        }
        StickToPosUpdate();
    }
    public override void    BehaviorStart_StickTo(direction forceDirection = direction.none)
    {
        // Holds the current spot; StickToPosUpdate pulls the robot back if it is pushed away.
        targetPos           = bodyRb.position;
        forceOrientation    = forceDirection;
        behaviourState      = behaviourEnum.StickToPos;
        BehaviorUpdate      = StickToPosUpdate;
        LastBehaviorAction  = () => WalkTo(targetPos, forceDirection);
        stickToPos_nextRefresh = Time.time + 2f;
    }
    private void            StickToPosUpdate()
    {
        float diff = targetPos.x - bodyRb.position.x;
        // 0.3-unit dead zone, inside which the robot counts as on target.
        if (Mathf.Abs(diff) > 0.3f)
        {
            // Input grows with distance and is capped at ±2, beyond the ±1 used by Follow.
            // Example: diff 6 gives 2, diff 0.6 gives 0.4, which is too low to consider jumping.
            axisHorizontal = Mathf.Clamp(diff / 1.5f, -2f, 2f);
            int direction = axisHorizontal < 0 ? -1 : 1;
            onTarget = false;

            bool shouldJump = false;
            if (Mathf.Abs(axisHorizontal) > 0.5f && currentMovementState == movementEnum.Walk) {
                // Stuck case: nearly stopped while pushing hard, with the 2-second jump cooldown
                // expired.
                if (Mathf.Abs(bodyRb.velocity.x) < 0.1f && stickToPos_nextRefresh < Time.time) { shouldJump = true; }
                if (!shouldJump)
                {
                    // Two rays of body-renderer width, one straight ahead and one at the avoidance
                    // angle; a hit on the avoidance layer triggers a hop.
                    if(bodyCollider.Raycast(Vector2.right * direction, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0 || 
                        bodyCollider.Raycast(((direction == 1 ? rayAvoidanceAngleRight : rayAvoidanceAngleLeft) * Vector2.right * direction), rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0)
                    {
                        shouldJump = true;
                    }
                }
                if (shouldJump) {
                    buttonJump = true;
                    stickToPos_nextRefresh = Time.time + 2f;
                }
            }
        }
        else
        {
            onTarget = true;
        }
    }
    public override void    BehaviorStart_Follow(NPC target)
    {
        onTarget            = false;
        AITarget            = target;
        behaviourState      = behaviourEnum.Follow;
        BehaviorUpdate      = FollowUpdate;
        stickToPos_nextRefresh = Time.time + 2f;
        LastBehaviorAction  = () => BehaviorStart_Follow(target);
        // When asleep, puts the follow action into the saved pack so it is the one restored on
        // wake.
        if(isSleeping) { Sleep_PrevStatePack.LastBehaviorAction = LastBehaviorAction; }
    }
    public void             Disable()
    {
        this.gameObject.SetActive(false);
    }
#endregion
#region Utils
    private void            FollowUpdate()
    {
        targetPos.y         = AITarget.bodyRb.position.y;
        // Stands off on the robot's own side of the target, by the target's width plus 1 plus half
        // the robot's width.
        if (AITarget.bodyRb.position.x < bodyRb.position.x) { forceOrientation = direction.left;  targetPos.x = AITarget.bodyRb.position.x + (AITarget.bodyBounds.size.x + 1) + bodyBounds.extents.x; }
                                                       else { forceOrientation = direction.right;  targetPos.x = AITarget.bodyRb.position.x - (AITarget.bodyBounds.size.x + 1) - bodyBounds.extents.x; }
        
        float distance = Mathf.Abs(AITarget.bodyRb.position.x - bodyRb.position.x);
        // Beyond 50 units the robot stops steering; inputs stay at their cleared values.
        if (distance > 50f) { return; }
        if (distance > bodyBounds.size.x + AITarget.bodyBounds.size.x)
        {
            // Input is half the remaining gap, capped at ±1.
            axisHorizontal      = Mathf.Clamp((targetPos.x - bodyRb.position.x) * 0.5f, -1f, 1f);
            onTarget            = false;

            bool shouldJump = false;
            if (Mathf.Abs(axisHorizontal) > 0.5f && currentMovementState == movementEnum.Walk) { 
                if (Mathf.Abs(bodyRb.velocity.x) < 0.1f && stickToPos_nextRefresh < Time.time) { shouldJump = true; }
                if (!shouldJump)
                {
                    // Obstacle rays point along the actual velocity direction. An angled hit on
                    // the target's own collider doesn't cause a jump.
                    if(bodyCollider.Raycast(Vector2.right    * velocityDirection, rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0 || 
                        (bodyCollider.Raycast(((velocityDirection == 1 ? rayAvoidanceAngleRight : rayAvoidanceAngleLeft) * Vector2.right * velocityDirection), rayStickToPos, bodyRenderer.bounds.size.x, GameManager.Common.AvoidanceLayer) > 0
                        && rayStickToPos[0].collider != AITarget.bodyCollider))
                    {
                        shouldJump = true;
                    }
                }

                if (shouldJump) {
                    buttonJump = true;
                    stickToPos_nextRefresh = Time.time + 2f;
                }
            }
        } else
        {
            onTarget = true;
        }
    }
    #endregion
#region Sleeping
    private void    CheckForSleep()
    {
        // Sleeps only when no camera renders the body and it is more than 30 units from the camera
        // rig.
        if (!isSleeping && canSleep && !bodyRenderer.isVisible && Vector2.Distance(bodyTransform.position, LevelSpecific.S.PikuCam.camRig.position) > 30)
        {
            Sleep_GoToSleep();
        }
    }
    public override void Sleep_GoToSleep()
    {
        // Coroutines are stopped before state is captured.
        StopAllCoroutines();
        // Saves the movement state and state pack before they are overwritten with Sleep below.
        Sleep_PrevMovement                  = currentMovementState;
        Sleep_PrevStatePack                 = GetStatePack();
        
        // Kinematic flag saved before being forced on, so wake can restore it.
        Sleep_WasKine                       = bodyRb.isKinematic;
        bodyRb.isKinematic                  = true;
        
        currentMovementState                = movementEnum.Sleep;
        behaviourState                      = behaviourEnum.Sleep;
        isSleeping                          = true;
        isWalking                           = false;
        isKicking                           = false;
        FX_KillShake();
        
        bodyRb.simulated                    = false;
        bodyRb.Sleep();
        bodyCollider.enabled                = false;
        
        meshTransform.localScale            = Vector3.one;

        // Only the first leg's kinematic flag is recorded; on wake it decides for every leg.
        Sleep_LegsKineBeforeSleep = legs[0].isKinematic;
        for (int i = 0; i < legsCollider.Length; i++)
        {
            legsCollider[i].enabled         = false;
        }
        for (int i = 0; i < legs.Length; i++)
        {
            legs[i].isKinematic             = true;
            legs[i].simulated               = false;
            legs[i].Sleep();
        }
        // Disabling the component stops Update and FixedUpdate, so nothing runs until Sleep_WakeUp
        // re-enables it.
        this.enabled = false;
        SleepersManager.S.RegisterSleeper(this);
    }
    public override void Sleep_WakeUp()
    {
        this.enabled                        = true;
        bodyCollider.enabled                = true;
        bodyRb.simulated                    = true;
        // Sleep set this to true, so the AND leaves the saved pre-sleep value.
        bodyRb.isKinematic                 &= Sleep_WasKine;
        meshTransform.localScale            = Vector3.one;
        isSleeping                          = false;
        
        for (int i = 0; i < legs.Length; i++)
        {
            if (!Sleep_LegsKineBeforeSleep) { legs[i].isKinematic = false; }
            legs[i].simulated               = true;
        }
        for (int i = 0; i < legsCollider.Length; i++)
        {
            legsCollider[i].enabled         = true;
        }

        // The saved movement state is written after the pack, so it has the last word.
        SetStatePack(Sleep_PrevStatePack);
        currentMovementState                = Sleep_PrevMovement;
    }
    #endregion
#region Exploding
    [Button(ButtonSizes.Medium)]
    public void     Explode(bool instant = false)
    {
        // State is saved first, before the layers and delegates below are changed.
        GetStatePack(ref StateBeforeExplosion);
        
        GameObject  wrapper = bodyRb.gameObject;
        int         layer   = Layers.Integer.RigidbodyNoCollision;
        bodyCollider.gameObject.layer   = wrapper.layer   = layer;
        CustomMove(null);
        CustomBehavior(null);
        // Heavier body while exploded; ResetAfterExplosion sets it back to 5.
        bodyRb.mass = 50;

        for (int i = 0; i < legsJoint.Length; i++) {
            legsJoint[i].enabled         = false;
        }
        for (int i = 0; i < legs.Length; i++) 
        {
            legs[i].angularVelocity     = UnityEngine.Random.Range(-10f, 10f);
            legs[i].velocity            = UnityEngine.Random.insideUnitCircle * 3f;
            legs[i].gameObject.layer    = Layers.Integer.RigidbodyNoCollision;
            // Unparents the legs so they fly free with a random spin and a velocity of up to 3
            // units.
            legs[i].transform.parent    = null;
            legs[i].sharedMaterial      = null;
        }
        for (int i = 0; i < legsCollider.Length; i++) {
            legsCollider[i].gameObject.layer = Layers.Integer.RigidbodyNoCollision;
        }

        cover.localEulerAngles          = Vector3.forward * -45;
        particlesWrapper.SetActive(true);
        // Instant explosions skip the sound and puff, but everything else is the same.
        if(!instant) { 
            GameManager.SoundSystem.PlayW_SFX(SFX_Explosion, bodyRb.position);
            ScreenEffects.S.LaunchPuffParticle(bodyRb.position);
        }
        hasExploded = true;
    }
    [Button(ButtonSizes.Medium)]
    public void ResetAfterExplosion()
    {
        // Lifted 1.5 units and made upright and still, so the rebuilt robot drops cleanly onto the
        // ground.
        bodyRb.position             = bodyRb.position + Vector2.up * 1.5f;
        bodyRb.rotation             = 0;
        bodyRb.angularVelocity      = 0;
        bodyRb.velocity             = Vector2.zero;
        GameObject wrapper = bodyRb.gameObject;
        int layer       = Layers.Integer.NPC;
        bodyCollider.gameObject.layer = wrapper.layer = layer;
        bodyRb.mass     = 5;
        for (int i = 0; i < legsJoint.Length; i++)
        {
            legsJoint[i].enabled         = true;
        }
        for (int i = 0; i < legs.Length; i++) 
        {
            legs[i].gameObject.layer    = Layers.Integer.RigidbodyNotWalkable;
            legs[i].sharedMaterial      = physMat_legs;
            legs[i].transform.parent    = transform;
            legs[i].velocity            = Vector2.zero;
            legs[i].angularVelocity     = 0;
        }
        for (int i = 0; i < legsCollider.Length; i++) {
            legsCollider[i].gameObject.layer = Layers.Integer.RigidbodyNotWalkable;
        }

        cover.localEulerAngles          = Vector3.zero;
        particlesWrapper.SetActive(false);

        Alarm_Hide(true);

        SetStatePack(StateBeforeExplosion);
        // Falling state lets FallUpdate find the ground and switch back to walking.
        MoveStart_Fall();

        hasExploded = false;
    }

    /// <summary>
    /// Does nothing when no alarm module is assigned.
    /// </summary>
    public void Alarm_Show(bool instant = false) { if(!alarm) { return; } alarm.Show(instant);}
    public void Alarm_Hide(bool instant = false) { if(!alarm) { return; } alarm.Hide(instant);}
#endregion
}

/*
 * Drives a bird NPC through a small state machine: Update runs whatever delegate is stored in
 * BehaviorUpdate, and FlyAway, ManualFly, GoToSleep and the BehaviorStart_ methods swap that
 * delegate and set behaviourState together. While wandering, it toggles mouth, head, facing and
 * short hops at random on independent timers. A detection while wandering either starts the anger
 * dialogue once or launches a fly-away. Flying flaps the wing on a timer and, once the bird is no
 * longer visible, either hides it to sleep or freezes it in place. Sleeping retries until the
 * origin is out of camera view, then Reset returns the bird home to wander.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Bird : NPC
{
    #region Custom Mono Methods
    [Space()]
    public VisibilityDetector vd;

    [Space()]
    public Transform Mouth_Up;
    public Transform Mouth_Down;
    public Transform Head;
    public Transform Wing;
    
    // Angles
    [Space()]
    public Vector2 Head_Angle;
    public Vector2 Mouth_Up_Angle;
    public Vector2 Mouth_Down_Angle;
    public Vector2 Wing_Angle;
    
    [Space()]
    public bool HeadDown;
    public bool MouthOpen;
    
    // Sfx
    public SFX_Object SFX_Chirp;
    public SFX_Object SFX_Wings;
    
    // Wander States data
    [Space()]
    public float wander_mouthFrame = 0.5f;
    public float wander_headFrame = 0.3f;
    public float wander_moveFrame = 0.5f;
    [Range(0, 1.0f)]
    public float wander_mouthProbability = 0.5f;
    [Range(0, 1.0f)]
    public float wander_headProbability = 0.75f;
    [Range(0, 1.0f)]
    public float wander_moveProbability = 0.85f;
    public bool wander_canMove = true;
    private float wander_mouthTimer;
    private float wander_headTimer;
    private float wander_moveTimer;
    /// <summary>
    /// True between the upward half of a hop and its downward half. Every state change that moves
    /// the bird clears it, so a stale hop is never finished from a new position.
    /// </summary>
    private bool wander_isMovingUp;

    // Flyaway data
    public float Fly_Frame = 3.0f;
    /// <summary>
    /// Shared by FlyToUpdate and ManualFlyUpdate, so switching between them keeps the flap phase.
    /// </summary>
    private float Fly_Timer;
    private bool OpenWings;
    public MeshRenderer[] bird_bodyRenderers;
    /// <summary>
    /// Cleared after the first detection, so the anger dialogue plays once and later detections
    /// fall through to flying away.
    /// </summary>
    public bool ShouldAngerWhenSteppedOn;
    public dialogueSegment angerSegment;
    public bool ShouldFlyWhenNear = true;
    public bool CanGetBackToOrigin = true;
    /// <summary>
    /// Seconds between reappearance checks while asleep.
    /// </summary>
    public float Sleep_Duration = 5.0f;
    private float Sleep_Timer;

    // Talk data
    public float Talk_Frame = 0.1f;
    private float Talk_Time;

    /// <summary>
    /// Writes a pure Z rotation, replacing any X or Y local rotation the head had.
    /// </summary>
    public void SetHeadAngle(bool max)
    {
        Head.localEulerAngles = Vector3.forward * (max ? Head_Angle.y : Head_Angle.x);
    }

    public void SetMouthAngle(bool max)
    {
        Mouth_Up.localEulerAngles = Vector3.forward * (max ? Mouth_Up_Angle.y : Mouth_Up_Angle.x);
        Mouth_Down.localEulerAngles = Vector3.forward * (max ? Mouth_Down_Angle.y : Mouth_Down_Angle.x);
    }

    public void SetWingAngle(bool open)
    {
        Wing.localEulerAngles = Vector3.forward * (open ? Wing_Angle.y : Wing_Angle.x);
    }

    public override void Start()
    {
        base.Start();

        // Subscribes only when an actionModule exists. Without one, detection never triggers anger
        // or flight.
        if (actionModule)
            actionModule.Event_OnDetection += OnDetection;        
    }

    /// <summary>
    /// Ignores detections outside Wander, so a flying, sleeping or stuck bird does not react again.
    /// </summary>
    public void OnDetection(NPC npc, int param)
    {
        if (behaviourState != behaviourEnum.Wander)
            return;

        if(ShouldAngerWhenSteppedOn)
        {
            StartDialogue(angerSegment, npc, DialMove.None);
            ShouldAngerWhenSteppedOn = false;
        }

        else if(ShouldFlyWhenNear)
        {
            // Flies away from the detector. With the detector at x=2 and the bird at x=5, the
            // direction is 1.
            FlyAway(npc.bodyRb.position.x < bodyRb.position.x ? 1 : -1);
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // Nothing runs per frame until some behaviour has assigned a delegate.
        if (BehaviorUpdate != null)
            BehaviorUpdate();
    }

    #endregion

    #region Debug
    [Button(ButtonSizes.Medium)]
    public void DebugFlyAnimation()
    {
        ManualFly(1, true);
    }

    [Button(ButtonSizes.Medium)]
    public void DebugFlyAway()
    {
        FlyAway(-1);
    }

    #endregion

    #region FlyAway Behaviour

    public float FlySpeedBase = 12.0f;
    Vector2 FlyDirection = Vector2.zero;
    float FlySpeed = 12.0f;

    /// <summary>
    /// Only the listed body renderers are toggled. This is how sleep hides the bird without
    /// deactivating it.
    /// </summary>
    public void SetRenderersVisibility(bool ShouldBeVisible)
    {
        for (int i = 0; i < bird_bodyRenderers.Length; i++)
            bird_bodyRenderers[i].enabled = ShouldBeVisible;
    }

    /// <summary>
    /// Unparents the body so it moves on its own, then gives it a single launch velocity.
    /// FlyToUpdate never steers, so the bird keeps this velocity until a state change zeroes it.
    /// </summary>
    public void FlyAway(int direction = 1)
    {
        // Sound
        GameManager.SoundSystem.PlayW_SFX(SFX_Chirp, Head.position);

        // Detach from parent
        bodyRb.transform.parent = null;

        // If head is down, raise it
        if (HeadDown)
        {
            HeadDown = false;
            SetHeadAngle(HeadDown);
        }

        // Fly direction
        velocityDirection = direction;
        SetBodyDirection(velocityDirection);

        // Random.Range with ints excludes the max, so the angle is 25 to 59 degrees, mirrored by
        // the facing sign. Direction -1 with a roll of 40 passes -40.
        FlyDirection = MathHelpers.AngleToDirection(velocityDirection * Random.Range(25, 60));

        // With the default base of 12, the speed falls between 11 and 13.
        FlySpeed = FlySpeedBase + Random.Range(-1.0f, 1.0f);
        bodyRb.velocity = FlyDirection * FlySpeed;

        // Start behaviour
        behaviourState = behaviourEnum.Pursuit;
        BehaviorUpdate = FlyToUpdate;

        // Disable action
        actionModule.isEnabled = false;
    }

    /// <summary>
    /// Toggles the wing once per Fly_Frame and plays the wing sound only on opening, so there is
    /// one flap sound per open/close cycle. A toggling frame resets the timer instead of adding
    /// deltaTime.
    /// </summary>
    public void FlyToUpdate()
    {
        // Flap wings
        if(Fly_Timer >= Fly_Frame)
        {
            if(OpenWings)
            {
                OpenWings = false;
                SetWingAngle(OpenWings);
            }

            else
            {
                OpenWings = true;
                SetWingAngle(OpenWings);

                GameManager.SoundSystem.PlayW_SFX(SFX_Wings, bodyRb.position);
            }


            Fly_Timer = 0;
        }

        else
            Fly_Timer += Time.deltaTime;

        // Off screen (not visible)
        if(!vd.isVisible)
        {
            // canSleep picks between hiding for a later respawn and stopping in StickTo, which
            // also re-enables detection.
            if (canSleep)
            {
                GoToSleep();
            }
            
            else
            {
                // Freeze on the spot
                bodyRb.velocity = Vector2.zero;
                BehaviorStart_StickTo();
            }

        }
            
    }
    #endregion

    #region Manual Fly / Fly Animation

    /// <summary>
    /// Same pose setup as FlyAway, but it sets no velocity and uses the WalkTo state.
    /// ManualFlyUpdate never leaves by itself, so flapping continues until another method replaces
    /// BehaviorUpdate.
    /// </summary>
    public void ManualFly(int direction, bool clearParent = true)
    {
        if (clearParent)
            bodyRb.transform.parent = null;

        // If head is down, raise it
        if (HeadDown)
        {
            HeadDown = false;
            SetHeadAngle(HeadDown);
        }

        // Fly direction
        velocityDirection = direction;
        SetBodyDirection(velocityDirection);

        // Start behaviour
        behaviourState = behaviourEnum.WalkTo;
        BehaviorUpdate = ManualFlyUpdate;

        actionModule.isEnabled = false;

        // Close mouth
        MouthOpen = false;
        SetMouthAngle(MouthOpen);

        GameManager.SoundSystem.PlayW_SFX(SFX_Chirp, Head.position);
    }
    /// <summary>
    /// Same flap cycle as FlyToUpdate, without any visibility check or state change.
    /// </summary>
    public void ManualFlyUpdate()
    {
        // Flap wings
        if (Fly_Timer >= Fly_Frame)
        {
            if (OpenWings)
            {
                OpenWings = false;
                SetWingAngle(OpenWings);
            }

            else
            {
                OpenWings = true;
                SetWingAngle(OpenWings);

                GameManager.SoundSystem.PlayW_SFX(SFX_Wings, bodyRb.position);
            }


            Fly_Timer = 0;
        }

        else
            Fly_Timer += Time.deltaTime;
    }
    #endregion

    #region Sleep / Wake Up Behavior

    /// <summary>
    /// The bird stays where it stopped, invisible, until SleepUpdate decides to reset it.
    /// </summary>
    public void GoToSleep()
    {
        SetRenderersVisibility(false);
        bodyRb.velocity = Vector2.zero;

        // Start behaviour
        behaviourState = behaviourEnum.Sleep;
        BehaviorUpdate = SleepUpdate;
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor, so outside play mode this returns at
    /// once. In play, it restores the home position and neutral pose, clears the pending hop,
    /// re-enables detection and resumes wandering.
    /// </summary>
    public void Reset()
    {
        if (!Application.isPlaying)
            return;

        // Go home
        bodyRb.transform.position = originPos;        

        // Head Up
        if (HeadDown)
        {
            HeadDown = false;
            SetHeadAngle(HeadDown);
        }

        // Wings Down
        if(OpenWings)
        {
            OpenWings = false;
            // The wing goes to zero rotation here rather than to Wing_Angle.x.
            Wing.localEulerAngles = Vector3.zero;
        }

        wander_isMovingUp = false;

        // Show renderers
        SetRenderersVisibility(true);

        // Re-enable action
        actionModule.isEnabled = true;

        // Start behaviour
        BehaviorStart_Wander();
    }

    /// <summary>
    /// With CanGetBackToOrigin off, the first sleeping frame deactivates the object for good.
    /// Otherwise it checks every Sleep_Duration. A failed check still resets the timer, so with 5
    /// seconds the checks happen at 5, 10, 15 seconds and so on.
    /// </summary>
    public void SleepUpdate()
    {
        if(!CanGetBackToOrigin)
        {
            gameObject.SetActive(false);
            return;
        }

        if (Sleep_Timer >= Sleep_Duration)
        {
            // Check if is ok
            if(SafeToReappear())
                Reset();

            // Reset Timer
            Sleep_Timer = 0;
        }

        else
            Sleep_Timer += Time.deltaTime;
    }

    /// <summary>
    /// Both the origin and the customBounds point returned for the origin and the camera rig
    /// position must lie outside the camera view before the bird may reappear.
    /// </summary>
    public bool SafeToReappear()
    {
        // If bird is inside of current cam - Cancel
        if (LevelSpecific.S.PikuCam.Contains(originPos))
            return false;

        // If bird was moved when asleep
        // Get closest point
        Vector2 closest = customBounds.GetProjectedClosestPoint(originPos, LevelSpecific.S.PikuCam.camRig.position);

        // Check again
        if (LevelSpecific.S.PikuCam.Contains(closest))
            return false;

        // Victory
        else
            return true;
    }




    #endregion

    #region Main Behaviours
    /// <summary>
    /// Runs the base first and then overrides velocity and pose. An unfinished hop is undone
    /// straight down by jumpPower, with no sideways step. The stored lambda captures
    /// forceDirection, so replaying it restores the same facing.
    /// </summary>
    public override void BehaviorStart_StickTo(direction forceDirection = direction.none)
    {
        base.BehaviorStart_StickTo(forceDirection);
        bodyRb.velocity = Vector2.zero;
        actionModule.isEnabled = true;

        // If wander_isMovingUp due to rare jump, return to idle
        if(wander_isMovingUp)
        {
            Vector2 targetPos = bodyRb.position + Vector2.down * jumpPower;
            bodyRb.MovePosition(targetPos);
            wander_isMovingUp = false;
        }

        // Set body direction if one was provided
        if (forceDirection != direction.none)
        {
            // The enum is cast straight to int and used as the facing sign.
            velocityDirection = (int)forceDirection;
            SetBodyDirection(velocityDirection);
        }

        // Head Up
        if (HeadDown)
        {
            HeadDown = false;
            SetHeadAngle(HeadDown);
        }

        // Wings Down
        if (OpenWings)
        {
            OpenWings = false;
            SetWingAngle(OpenWings);
        }

        // Mouth Close
        MouthOpen = false;
        SetMouthAngle(MouthOpen);

        // Start behaviour
        behaviourState = behaviourEnum.StickToPos;
        BehaviorUpdate = StickToUpdate;
        LastBehaviorAction = () => { BehaviorStart_StickTo(forceDirection); };
    }

    /// <summary>
    /// Only animates the mouth while talking. Otherwise the bird holds still.
    /// </summary>
    public void StickToUpdate()
    {
        if (isTalking)
        {
            TalkUpdate();
        }
    }

    /// <summary>
    /// Resets only velocity and wings. Head, mouth and the wander timers carry over from before.
    /// </summary>
    public override void BehaviorStart_Wander()
    {
        bodyRb.velocity = Vector2.zero;

        // If Wings Opened
        if (OpenWings)
        {
            OpenWings = false;
            Wing.localEulerAngles = Vector3.zero;
        }

        // Start behaviour
        behaviourState = behaviourEnum.Wander;
        BehaviorUpdate = WanderUpdate;
        LastBehaviorAction = BehaviorStart_Wander;
    }

    /// <summary>
    /// Both WalkTo overloads ignore the target and only stand the bird in place, facing
    /// forceDirection if given.
    /// </summary>
    public override void WalkTo(Vector2 position, direction forceDirection = direction.none)
    {
        BehaviorStart_StickTo(forceDirection);
    }

    public override void WalkTo(Transform position, direction forceDirection = direction.none)
    {
        BehaviorStart_StickTo(forceDirection);
    }
    #endregion

    #region Wander Behavior
    /// <summary>
    /// Returns before touching the timers when customBounds is not visible, so wandering pauses off
    /// screen. An open mouth always closes on the next check, so it stays open for one mouth frame.
    /// A closed mouth opens with chance 1 minus wander_mouthProbability. The head follows the same
    /// rule.
    /// </summary>
    public void WanderUpdate()
    {
        // Skip if not on screen
        if (!customBounds.isVisible())
            return;

        // Check Mouth
        if(wander_mouthTimer >= wander_mouthFrame)
        {
            // Close
            if(MouthOpen)
            {
                MouthOpen = false;
                SetMouthAngle(MouthOpen);
            }

            // Check to open
            else if(Random.value > wander_mouthProbability)
            {
                MouthOpen = true;
                SetMouthAngle(MouthOpen);
            }

            // Reset
            wander_mouthTimer = 0;
        }

        else
            wander_mouthTimer += Time.deltaTime;

        // Check Up/Down
        if(wander_headTimer >= wander_headFrame)
        {
            // Head Up
            if(HeadDown)
            {
                HeadDown = false;
                SetHeadAngle(HeadDown);
            }

            // Check Head Down
            else if(Random.value > wander_headProbability)
            {
                HeadDown = true;
                SetHeadAngle(HeadDown);
            }

            // Reset
            wander_headTimer = 0;
        }

        else
            wander_headTimer += Time.deltaTime;

        // Check movement
        if (wander_canMove)
        {
            // When movement is allowed, a facing flip is tried only on checks where no hop step
            // happened.
            if (wander_moveTimer >= wander_moveFrame)
            {               
                if (!CheckForMovement())
                    CheckForOrientation();
           
                // Reset
                wander_moveTimer = 0;
            }

            else
                wander_moveTimer += Time.deltaTime;
        }

        else
        {
            if (wander_moveTimer >= wander_moveFrame)
            {
                CheckForOrientation();

                // Reset
                wander_moveTimer = 0;
            }

            else
                wander_moveTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Flips facing on about 10% of calls and reports whether it did.
    /// </summary>
    public bool CheckForOrientation()
    {
        // Pick a random direction
        if (Random.value > 0.9f)
        {
            // Flip
            velocityDirection = -velocityDirection;
            SetBodyDirection(velocityDirection);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Hops in two steps, one check apart. Up and forward by jumpPower, then down and forward by
    /// jumpPower, for a net 2*jumpPower forward. With jumpPower 0.5 facing 1, the moves are
    /// (+0.5,+0.5) then (+0.5,-0.5). The start is allowed only if the full 2*jumpPower landing x is
    /// inside wanderRect. A null wanderRect means no hops.
    /// </summary>
    public bool CheckForMovement()
    {
        // If no wander rect
        if (wanderRect == null)
            return false;

        // If was sent up
        if(wander_isMovingUp)
        {
            Vector2 targetPos = bodyRb.position + Vector2.down * jumpPower + Vector2.right * velocityDirection * jumpPower;
            bodyRb.MovePosition(targetPos);
            wander_isMovingUp = false;

            return true;
        }

        // Attempt jump
        if (Random.value > wander_moveProbability)
        {
            // If can jump then jump
            if (wanderRect.IsInRect_X(bodyRb.position.x + (jumpPower * 2.0f) * velocityDirection))
            {
                Vector2 targetPos = bodyRb.position + Vector2.up * jumpPower + Vector2.right * velocityDirection * jumpPower;
                bodyRb.MovePosition(targetPos);
                wander_isMovingUp = true;

                return true;
            }
        }
            
        return false;
    }
    #endregion
    /// <summary>
    /// Mirrors the mesh by the sign of X scale. Taking Abs first keeps repeated calls from
    /// compounding. A direction of 0 would flatten the mesh to zero width.
    /// </summary>
    public void SetBodyDirection( int newDirection)
    {
        meshTransform.localScale = new Vector3(Mathf.Abs(meshTransform.localScale.x) * newDirection, meshTransform.localScale.y, meshTransform.localScale.z);
    }

    #region Talking

    /// <summary>
    /// Toggles the mouth every Talk_Frame. At 0.1 seconds this gives about five open/close cycles
    /// per second.
    /// </summary>
    public void TalkUpdate()
    {
        if(Talk_Time >= Talk_Frame)
        {
            MouthOpen = !MouthOpen;
            SetMouthAngle(MouthOpen);           

            // Reset
            Talk_Time = 0;
        }

        else
            Talk_Time += Time.deltaTime;
    }    

    /// <summary>
    /// Resets Talk_Time so the first toggle comes a full frame later. The isTalking flag only
    /// animates while StickToUpdate is the active behaviour.
    /// </summary>
    public override void OnSpeechStart()
    {
        autoJuicer.Launch_Shake(0.05f, 0.05f, 0.2f, AutoJuicer.EasingTypes.CUBIC_OUT);
        base.OnSpeechStart();
        Talk_Time = 0;
        isTalking = true;
        GameManager.SoundSystem.PlayW_SFX(SFX_Chirp, Head.position);
    }

    public override void OnSpeechEnd()
    {
        base.OnSpeechEnd();
        MouthOpen = false;
        // Closes the mouth so speech never leaves it frozen open.
        SetMouthAngle(false);
        isTalking = false;        
    }
    #endregion

    #region Teleportation
    /// <summary>
    /// Moves the rigidbody directly. forceGround is not used here. Clearing the hop flag stops the
    /// next movement check from stepping down from the new spot.
    /// </summary>
    public override void Teleport(Vector2 position, bool forceGround = true, bool setTargetPos = false)
    {
        // Set pos
        bodyRb.position = position;

        // If moving up after jump
        if(wander_isMovingUp)
            wander_isMovingUp = false;

        // When repositioning, ensure head is up
        if (HeadDown)
        {
            HeadDown = false;
            SetHeadAngle(HeadDown);
        }

        if(setTargetPos)
            targetPos = position;
    }
    #endregion
}

/*
 * Drives a two-wheeled physics car that an NPC boards through the action module. Start hooks
 * ActionOn to the module's activation event, and ActionOn starts the _EnterCar coroutine. That
 * coroutine seats the passenger, then loops once per frame on the passenger's input until the
 * action button is pressed. Each pass writes the movement field, which FixedUpdate turns into
 * wheel motor speed through Move, and runs the boost charge cycle, honking, smoke and engine
 * pitch. When the loop ends it restores the car and calls Exit, which releases the passenger and
 * re-enables boarding.
 */
using UnityEngine;
using System.Collections;

public class NewPikuCar : Vehicle {
    [Space]
    [Header("BEHAVIOR")]

    [ReadOnly]
    public bool active;

    /// <summary>
    /// Target wheel motor speed written by the ride loop each frame; zero makes Move switch the
    /// motors off.
    /// </summary>
    private float movement;

    [Space]
    [Header("BOOST")]

    [ReadOnly]
    public bool Boost_Active;
    /// <summary>
    /// Seconds the gauge takes to fill before a boost can fire.
    /// </summary>
    public float Boost_ChargeDuration = 5;
    public float Boost_AddValue = 2000;
    /// <summary>
    /// Seconds the boost state lasts before charging starts again.
    /// </summary>
    public float Boost_Duration = 1.75f;
    /// <summary>
    /// Impulse applied along the car's local x axis when a boost fires.
    /// </summary>
    public float Boost_SmallImpulse = 10;
    public Transform Boost_JaugeTransform;
    public MeshRenderer Boost_JaugeRenderer;
    /// <summary>
    /// Parent of the gauge that _JaugePunch scales for a pop when charging completes.
    /// </summary>
    public Transform Boost_JaugeWrapper;

    public float speed = 1500;
    [Space]
    [Header("REFERENCES")]
    public Transform selfTransform;
    public Collider2D headCollider;
    public Collider2D carCollider;
    public Collider2D[] wheelColliders;
    public Transform CustomCenterOfMass;
    public WheelJoint2D WheelLeft;
    public WheelJoint2D WheelRight;

    [HideInInspector]
    public TwoPlayers_Looping.TriggerPosition LastLoopPosition = TwoPlayers_Looping.TriggerPosition.DOWN;

    [Space]
    [Header("PARTICLES")]
    public ParticleSystem Particle_Smoke;
    public ParticleSystem Particle_Puff_Left;
    public ParticleSystem Particle_Puff_Right;
    /// <summary>
    /// Tracks whether the smoke is playing, so Play and Stop are called only when the state
    /// changes.
    /// </summary>
    private bool SmokeActive;
    public ParticleSystem Particle_Honk;
    public Transform Particle_HonkTransform;

    [Space]
    [Header("AUDIO")]
    public SFX_Object SFX_engineSound;
    public SFX_Object SFX_Puff;
    public SFX_Object SFX_Honk;
    public SFX_Object SFX_BoostDone;
    public SFX_Object SFX_Wizz;

    [Space]
    [Header("VIBRATIONS")]
    public RumbleAsset Rumble_Boost;
    public float Rumble_BoostDuration;

    /// <summary>
    /// Scales the gauge wrapper from 1.33 back to 1 over half a second with ease-out. It then sets
    /// the scale to exactly one, because the last loop step usually ends short of i = 0.5.
    /// </summary>
    IEnumerator _JaugePunch()
    {
        for (float i = 0; i < 0.5f; i+= Time.deltaTime)
        {
            Boost_JaugeWrapper.localScale = Vector3.Lerp(Vector3.one * 1.33f, Vector3.one, EasingFunction.EaseOutQuad(0, 1, i / 0.5f));
            yield return null;
        }
        Boost_JaugeWrapper.localScale = Vector3.one;
    }
    /// <summary>
    /// Applies the custom centre of mass and links boarding to the action module's activation
    /// event.
    /// </summary>
    public void Start () {
        rb.centerOfMass = CustomCenterOfMass.localPosition;
        actionModule.Event_Activation += ActionOn;
	}

    public void FixedUpdate()
    {
        if (active)
        {
            Move();
        }
    }

    /// <summary>
    /// With zero input both motors are turned off so the car rolls freely. Otherwise both wheels
    /// get an identical motor at the movement speed, with torque capped at 10000. A new
    /// JointMotor2D is built each time because it is a struct and must be assigned as a whole.
    /// </summary>
    public void Move()
    {
        if(movement == 0)
        {
            WheelLeft.useMotor = WheelRight.useMotor = false; 
        }
        else
        {
            JointMotor2D NewMotorProperties = new JointMotor2D
            {
                motorSpeed = movement,
                maxMotorTorque = 10000
            };
            WheelLeft.motor = NewMotorProperties;
            WheelRight.motor = NewMotorProperties;
        }
    }

    /// <summary>
    /// Starts boarding for the activating NPC; param is not used.
    /// </summary>
    public void ActionOn(NPC npc, int param)
    {
        StartCoroutine(_EnterCar(npc));
    }

    /// <summary>
    /// Rotates the honk particles 0 degrees for direction 1 and 90 degrees about z otherwise. When
    /// a second character exists, the other of the two reacts if it is within 6 units. For example,
    /// if Piku drives and Niku stands 4 units away walking, Niku looks surprised, shakes and jumps
    /// with power 3.
    /// </summary>
    private void Honk(int direction)
    {
        Particle_HonkTransform.localEulerAngles = direction == 1 ? Vector3.zero : Vector3.forward * 90;
        Particle_Honk.Play();
        GameManager.SoundSystem.PlayW_SFX(SFX_Honk, rb.position, 0.4f);

        if (LevelSpecific.S.Niku != null)
        {
            Piku other = passenger == LevelSpecific.S.Piku ? LevelSpecific.S.Niku : LevelSpecific.S.Piku;
            if (Vector2.Distance(other.bodyTransform.position, passenger.bodyTransform.position) > 6)
                return;

            other.Act(expressionEnum.surprised, 0.3f);
            other.FX_Shake(0.075f, 0.075f, 0.2f);

            if (other.state_Movement != NPC.movementEnum.Walk)
                return;

            other.Jump(3f, true);
        }


    }
    /// <summary>
    /// Boarding runs in two 0.2 s phases. First the body turns to zero rotation and moves to half
    /// its height above the seat. Then it bounces down to the seat origin. After that the drive
    /// loop runs until the exit press.
    /// </summary>
    IEnumerator _EnterCar(NPC npc)
    {
        passenger = npc;
        passenger.CurrentVehicle = this;
        actionModule.enabled = false;
        npc.CustomMove(null);
        // Body physics is off so the parented body follows the seat instead of simulating on its
        // own.
        npc.bodyRb.simulated = false;
        npc.bodyRb.velocity = Vector2.zero;
        npc.bodyRb.angularVelocity = 0;
        if (npc is TwoLeggedNPC)
        {
            ((TwoLeggedNPC)npc).legSystem.TuckIn(true);
        }
        npc.bodyTransform.parent = passengerSeat;

        // Start pose is read after parenting, so the lerps run in seat space.
        Vector3 bodyRotationOnStart = npc.bodyTransform.localEulerAngles;
        Vector3 bodyPositionOnStart = npc.bodyTransform.localPosition;
        for (float i = 0; i < 0.2f; i+= Time.deltaTime)
        {
            npc.bodyTransform.localEulerAngles = Vector3.Lerp(bodyRotationOnStart, Vector3.zero, EasingFunction.EaseOutBack(0, 1, i / 0.2f));
            npc.bodyTransform.localPosition = Vector3.Lerp(bodyPositionOnStart, Vector2.up * npc.bodyBounds.extents.y, EasingFunction.EaseOutQuad(0, 1, i / 0.2f));

            yield return null;
        }

        // Takes the end of the first phase as the start of the bounce, so the body does not jump
        // between phases.
        bodyPositionOnStart = npc.bodyTransform.localPosition;
        for (float i = 0; i < 0.2f; i += Time.deltaTime)
        {
            npc.bodyTransform.localPosition = Vector3.Lerp(bodyPositionOnStart, Vector2.zero, EasingFunction.EaseOutBounce(0, 1, i / 0.2f));

            yield return null;
        }
        headCollider.enabled = true;

        SoundSystem_SFXPlayer audios = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_engineSound, rb.transform, 1f);

        Vector2 localVelo = Vector2.zero;
        // Reapplied on every boarding because teardown resets the centre of mass to zero.
        rb.centerOfMass = CustomCenterOfMass.localPosition;
        active = true;

        int boostStat = 0; // 0 = charge, 1 = charged, 2 = boost;
        // Charging starts at boarding, so the first boost is ready after Boost_ChargeDuration
        // seconds (5 by default).
        Timer boostCharge = new Timer { duration = Boost_ChargeDuration };
        boostCharge.Start();

        Timer boostTimer = new Timer { duration = Boost_Duration };
        Boost_JaugeRenderer.sharedMaterial = npc.bodyRenderer.sharedMaterial;
        // The action press that ends this loop is also what ejects the passenger.
        while (!npc.buttonAction)
        {
            localVelo = selfTransform.rotation * rb.velocity;

            if (npc.buttonDialogue)
            {
                // axisHorizontal still holds last frame's value here. With input the honk points
                // along the input, so -0.6 gives -1. Otherwise it follows the sign of the rotated
                // velocity's x, and Mathf.Sign(0) is 1.
                int direction = !Mathf.Approximately(axisHorizontal, 0) ? (int)Mathf.Sign(axisHorizontal) : (int)Mathf.Sign((selfTransform.rotation * rb.velocity).x);
                Honk(direction);
            }


            //Charge logic:
            if (boostStat == 0)
            {
                if (boostCharge.IsDone())
                {
                    Boost_JaugeTransform.localScale = Vector3.one;
                    StartCoroutine(_JaugePunch());
                    boostStat = 1;
                }
                else
                    Boost_JaugeTransform.localScale = Vector3.one + (Vector3.left * (1 - boostCharge.GetNormalised()));
            }
            else if (boostStat == 1)
            {
                if (passenger.buttonJump)
                {
                    boostStat = 2;
                    boostTimer.Start();
                    Boost_Active = true;
                    // The same rule uses an exact-zero test here, so a stopped car with no input
                    // boosts toward +x.
                    float sign = axisHorizontal != 0 ? Mathf.Sign(axisHorizontal) : Mathf.Sign((selfTransform.rotation * rb.velocity).x);
                    rb.AddRelativeForce(Vector2.right * sign * Boost_SmallImpulse, ForceMode2D.Impulse);

                    if (sign > 0)
                        Particle_Puff_Left.Play();
                    else
                        Particle_Puff_Right.Play();

                    GameManager.SoundSystem.PlayW_SFX(SFX_Puff, rb.position, 0.65f);
                    GameManager.SoundSystem.PlayW_SFX(SFX_Wizz, rb.transform, 0.65f);

                    // Rumble goes to the controller of whichever of the two characters is driving.
                    if (npc == LevelSpecific.S.Piku)
                        PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_OneShot(Rumble_Boost, Rumble_BoostDuration);
                    else if (npc == LevelSpecific.S.Niku)
                        PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).Vibrate_OneShot(Rumble_Boost, Rumble_BoostDuration);
                }
            }
            else if(boostStat == 2)
            {
                // When the boost ends the gauge recharges from empty; Boost_Active stays true for
                // the whole boost window.
                if (boostTimer.IsDone())
                {
                    boostStat = 0;
                    boostCharge.Start();
                    Boost_Active = false;
                }
                else
                    Boost_Active = true;
            }

            axisHorizontal = npc.axisHorizontal;
            // The motor speed has the opposite sign to the axis: speed 1500 and axis 0.5 give
            // -750.
            movement = speed * -axisHorizontal;

            // Pitch eases toward the car's local x speed × 0.08, clamped to 0–1.5, so 10 units/s
            // targets 0.8.
            audios.audioSource.pitch = Mathf.Lerp(audios.audioSource.pitch, Mathf.Clamp(Mathf.Abs((selfTransform.rotation * rb.velocity).x * 0.08f), 0, 1.5f), Time.fixedDeltaTime * 8f);
            // Smoke follows world x speed with a 0.1 threshold on both sides.
            if (SmokeActive && Mathf.Abs(rb.velocity.x) < 0.1f)
            { SmokeActive = false; Particle_Smoke.Stop(); }
            else if (!SmokeActive && Mathf.Abs(rb.velocity.x) > 0.1f)
            { SmokeActive = true; Particle_Smoke.Play(); }

            yield return null;

        }
        active = false;
        if (SmokeActive) { SmokeActive = false; Particle_Smoke.Stop(); }
        axisHorizontal = 0;
        rb.centerOfMass = Vector2.zero;
        headCollider.enabled = false;
        WheelLeft.useMotor = WheelRight.useMotor = false;
        // x scale 0 leaves the gauge empty while nobody drives.
        Boost_JaugeTransform.localScale = Vector3.one - Vector3.right;
        Exit();
        audios.Stop();
    }

    /// <summary>
    /// Turns the passenger's physics back on, unparents it, untucks its legs, makes it jump out
    /// with its own jump power and clears the vehicle links. It then re-enables the action module
    /// with a cooldown of 1.
    /// </summary>
    public void Exit()
    {
        passenger.bodyRb.simulated = true;
        passenger.transform.parent = null;
        if (passenger is TwoLeggedNPC)
        {
            ((TwoLeggedNPC)passenger).legSystem.TuckIn(false);
        }
        passenger.Jump(passenger.jumpPower, false);
        passenger.CurrentVehicle = null;

        //C'est dégueulasse.
        if (passenger is Piku)
            passenger.PlayerInput();


        passenger = null;
        axisHorizontal = 0;
        actionModule.enabled = true;
        actionModule.StartCooldown(1);
    }
}

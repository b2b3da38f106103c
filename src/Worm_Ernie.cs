/*
 * Drives a soft-body NPC whose physics lives in a JellyMesh. Start points the inherited body
 * references at the mesh's central point and head reference point, and gives every reference point
 * a kick module and a trigger, so a kick on any part pushes the whole body. Each frame, Update
 * throttles ground squelches and sets the mouth from speed unless dialogue is playing. It then
 * clears inputs and runs the behavior delegate before the movement delegate, so the axis
 * WalkToUpdate writes is applied by Update_Walk in the same frame.
 */
using UnityEngine;

public class Worm_Ernie : NPC
{
    public JellyMesh JelMesh;

    public Rigidbody2D centerRb;

    public int refPointHeadIndex;

    public AudioSource audioS;

    public SFX_Object SFX_Squelch;

    public float maxVolume = 0.5f;

    public float kickForce = 15f;

    private float soundInterval = 1f;

    private float nextSound;

    private RaycastHit2D[] rayHitForSound = new RaycastHit2D[1];

    override public void Start()
    {
        bodyRb = JelMesh.CentralPoint.Body2D;
        bodyMesh = JelMesh.GetComponent<MeshFilter>();
        bodyRenderer = JelMesh.GetComponent<Renderer>();
        bodyActualMesh = JelMesh.m_SourceMesh;
        bodyTransform = transform;
        // The collider comes from the head reference point, not the centre, so refPointHeadIndex
        // must be a valid index into ReferencePoints.
        bodyCollider = JelMesh.ReferencePoints[refPointHeadIndex].Collider2D;

        for (int i = 0; i < JelMesh.m_ReferencePoints.Count; i++)
        {
            JelMesh.m_ReferencePoints[i].Body2D.gameObject.layer = Layers.Integer.RigidbodyWalkable;

            KickModule kickModule = JelMesh.m_ReferencePoints[i].transform.GetOrAddComponent<KickModule>();
            kickModule.rb = JelMesh.m_ReferencePoints[i].Body2D;
            kickModule.selfTransform = JelMesh.m_ReferencePoints[i].transform;
            kickModule.moduleCollider = JelMesh.m_ReferencePoints[i].Collider2D;
            // The kick force is applied in OnKicked, to the central body rather than to the single
            // point that was hit.
            kickModule.ShouldAddForce = false;
            kickModule.CustomKickCollider = JelMesh.m_ReferencePoints[i].Collider2D;

            // A trigger is added only to points that have a collider. It copies that collider's
            // radius and offset so it covers exactly the same circle.
            if (JelMesh.m_ReferencePoints[i].Collider2D)
            {
                CircleCollider2D trigger = JelMesh.m_ReferencePoints[i].GameObject.AddComponent<CircleCollider2D>();
                trigger.radius = JelMesh.m_ReferencePoints[i].Collider2D.radius;
                trigger.offset = JelMesh.m_ReferencePoints[i].Collider2D.offset;
                trigger.isTrigger = true;
            }

            // Every point shares this one handler, so a kick anywhere moves bodyRb.
            kickModule.Event_Kicked += OnKicked;
        }

        // Dialogue uses the central point's collider rather than the head collider chosen above.
        dialogueModule.collido = JelMesh.CentralPoint.Collider2D;

        base.Start();
    }

    public override void OnKicked(NPC kicker, Vector2 kickPosition, Vector2 kickDirection)
    {
        bodyRb.AddForce(kickDirection * kickForce, ForceMode2D.Impulse);

        // This pushes back the next rolling squelch by soundInterval, so Update does not play one
        // right on top of the kick sound.
        nextSound = Time.time + soundInterval;
        // The volume comes from absolute x velocity plus 0.5, scaled by maxSpeed + 3. For example,
        // with maxSpeed 5 and vx ±3.5, 4 / 8 = 0.5, times maxVolume 0.5 gives 0.25.
        GameManager.SoundSystem.PlayW_SFX(SFX_Squelch, bodyRb.position, Mathf.Clamp01(Mathf.InverseLerp(0, maxSpeed + 3, Mathf.Abs(bodyRb.velocity.x) + 0.5f)) * maxVolume);
    }

    public override void OnSpeechStart()
    {
        expressionModule.face.mouth.SetBehavior(NewMouth.MouthBehavior.BABBLE);
    }

    public override void OnSpeechEnd()
    {
        expressionModule.face.mouth.SetBehavior(NewMouth.MouthBehavior.CLOSE);
    }

    private void Update()
    {
        // The time gate limits rolling squelches to one per soundInterval.
        if (Time.time > nextSound)
        {
            float velocity = Mathf.Abs(bodyRb.velocity.x);
            if (velocity > 2)
            {
                //Bubble on ground
                int hitCount = Physics2D.RaycastNonAlloc(bodyRb.position, Vector2.down, rayHitForSound, 4, Layers.Bitwise.Ground);
                if (hitCount > 0)
                {
                    //velocity based volume
                    GameManager.SoundSystem.PlayW_SFX(SFX_Squelch, bodyRb.position, Mathf.Clamp01(Mathf.InverseLerp(0, maxSpeed + 3, Mathf.Abs(velocity + 0.5f))) * maxVolume);
                }

                nextSound = Time.time + soundInterval;
            }
        }

        // While dialogue plays, OnSpeechStart and OnSpeechEnd own the mouth instead.
        if (!GameManager.dialogueIsPlaying)
        {
            float velocity = bodyRb.velocity.magnitude;
            // Speed above 4 opens the mouth and speed from 1 to 4 babbles. Otherwise, or when
            // off-screen, the mouth is closed.
            if (velocity > 1 && bodyRenderer.isVisible)
            {
                if (velocity > 4)
                {
                    expressionModule.face.mouth.SetBehavior(NewMouth.MouthBehavior.OPEN);
                }
                else
                {
                    expressionModule.face.mouth.SetBehavior(NewMouth.MouthBehavior.BABBLE);
                }
            }
            else
            {
                expressionModule.face.mouth.SetBehavior(NewMouth.MouthBehavior.CLOSE);
            }
        }

        ResetInputs();

        // Behavior must run before movement so the axis it sets is used this frame. When on
        // target, the axis is left as ResetInputs set it.
        BehaviorUpdate?.Invoke();
        MovementUpdate?.Invoke();
    }

    public override void WalkTo(Vector2 position, direction forceDirection = direction.none)
    {
        targetPos = position;

        behaviourState = behaviourEnum.WalkTo;
        BehaviorUpdate = WalkToUpdate;

        onTarget = false;

        // The stored closure lets the same walk be issued again with the same arguments.
        LastBehaviorAction = delegate () { WalkTo(position, forceDirection); };
    }

    public override void BehaviorStart_StickTo(direction forceDirection = direction.none)
    {
        // Walking to its own position keeps the body near that x within the 0.3 deadband.
        WalkTo(bodyRb.position, forceDirection);
    }

    public void WalkToUpdate()
    {
        float dif = targetPos.x - bodyRb.position.x;
        if (Mathf.Abs(dif) > 0.3f)
        {
            // The axis ramps with distance. For example, dif 0.9 gives 0.6, and any gap of 1.5 or
            // more is clamped to ±1.
            axisHorizontal = Mathf.Clamp(dif / 1.5f, -1, 1);
            onTarget = false;
        }
        else
        {
            onTarget = true;
        }
    }

    public override void MoveStart_Walk(movementEnum prevState)
    {
        currentMovementState = movementEnum.Walk;
        MovementUpdate = Update_Walk;
    }

    public void Update_Walk()
    {
        // A zero axis leaves velocity to physics, so the body coasts instead of stopping.
        if (axisHorizontal != 0)
        {
            bodyRb.velocity = new Vector2(axisHorizontal * maxSpeed, bodyRb.velocity.y);
        }
    }
}

/*
 * Animates a worm NPC whose body is a LineRenderer curve running from its base up to a head that
 * follows a look target. Detection events from actionModule make it rise or sink. Update eases
 * CurrentBodyLerp between MinBodyHeight and MaxBodyHeight and rebuilds the curve through
 * UpdateCurveLocal. PumpItUp switches it into a dynamic round body, after which Update only runs
 * the short round transition. Teleport looks for free ground near a position before moving the
 * rigidbody.
 */
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;

public class Worm : NPC
{
    #region Look parameters

    [Header("References")]
    [Title("Worms")]
    [Space]
    public LineRenderer lineRendo;

    public Transform faceTransform;

    [Header("Look parameters")]
    public Transform LookIntense_TargetTransform, LookPassive_TargetTransform;

    public VisibilityDetector vd;

    #endregion Look parameters

    #region Parameters

    [Space]
    [Header("Parameters")]
    public int PointsNbr = 8;

    public float height = 1.5f, HeadBobSpeed = 0.5f, maxHeadBobbing = 0.3f;
    /// <summary>
    /// Fraction of the curve that is drawn. It scales each point's curve parameter, so 0 collapses
    /// every point to the base and 1 draws the full body.
    /// </summary>
    private float CurrentBodyLerp = 1f;
    [Range(0, 1)]
    public float bodyHeadRatio = 0.75f;
    public float targetTrackingSpeed = 10f;
    public bool shouldBeUp;
    private Vector3[] points;
    private Vector2 CurrentHeadVelocity = Vector2.zero, lookTargetPosition = Vector2.zero;
    /// <summary>
    /// Random per-worm offsets so that worms do not bob in step.
    /// </summary>
    private float perlinAdd_X, perlinAdd_Y;
    public float GetUpSpeed = 0.4f;

    [Range(0, 1)]
    public float MinBodyHeight, MaxBodyHeight = 1f;

    private float GetUpVelocity;

    public SFX_Object SFX_OnPopup;
    public bool GetDownWhenUndetected = true;
    private bool isFullyRound, isRound;
    private Vector3[] pointsBeforeRound;
    public Transform transform_roundBody;
    public Collider2D collider_roundBody;
    private float duration_roundBodyTransition = 0.2f, duration_roundBodyCurrentTime = 0f;
    /// <summary>
    /// Reused result buffers for the non-allocating physics queries in Teleport, sized for 3
    /// overlaps and 2 ray hits.
    /// </summary>
    private Collider2D[] overlapPointResult = new Collider2D[3];
    private RaycastHit2D[] ray_teleportation = new RaycastHit2D[2];

    #endregion Parameters

    private Vector3 pos_faceTransformBeforeRound;

    private void Awake()
    {
        // Allocated in Awake because Start already builds the curve into these arrays.
        points = new Vector3[PointsNbr];
        pointsBeforeRound = new Vector3[PointsNbr];
    }

    public override void Start()
    {
        base.Start();

        lineRendo.positionCount = PointsNbr;
        if (GetLookTarget())
        {
            lookTargetPosition = bodyTransform.InverseTransformPoint(GetLookTarget().position);
        }
        else
        {
            lookTargetPosition = Vector2.up * (height + 1f);
        }

        perlinAdd_X = UnityEngine.Random.value * 10f;
        perlinAdd_Y = UnityEngine.Random.value * 10f;

        actionModule.Event_OnDetection += OnDetected;
        actionModule.Event_OnUndetection += OnUndetection;

        // Overrides the field initializer so the first frame already matches shouldBeUp.
        if (shouldBeUp)
            CurrentBodyLerp = 1f;
        else
            CurrentBodyLerp = 0f;

        // An instant build skips the target smoothing and the head bobbing.
        UpdateCurveLocal(true);
    }

    private void OnDetected(NPC npc, int param)
    {
        // GetDownWhenUndetected gates rising on detection as well as sinking when detection is
        // lost.
        if (GetDownWhenUndetected)
        {
            GetUp();
        }
        LookIntenselyAt(npc);
    }

    private void OnUndetection(NPC npc, int param)
    {
        if (GetDownWhenUndetected)
        {
            GetDown();
        }
        LookStopIntense(npc);
    }

    public void UpdateCurveLocal(bool instant = false)
    {
        // With height 1.5 and bodyHeadRatio 0.75, the neck sits at 1.125 and the head may be up to
        // 0.375 away from it.
        float depassement = height * (1 - bodyHeadRatio);

        if (GetLookTarget())
        {
            // targetTrackingSpeed is passed as the SmoothDamp smoothing time, so larger values
            // follow the target more slowly.
            if (!instant)
                lookTargetPosition = Vector2.SmoothDamp(lookTargetPosition, bodyTransform.InverseTransformPoint(GetLookTarget().position), ref CurrentHeadVelocity, targetTrackingSpeed, Mathf.Infinity, Time.deltaTime);
            else
                lookTargetPosition = bodyTransform.InverseTransformPoint(GetLookTarget().position);
        }
        else
        {
            Vector2 targetTransform;
            // With no target, forceOrientation aims the head straight up past the body, or
            // sideways at neck height. The extra 1 unit keeps the target beyond reach, so the
            // clamp below gives full extension.
            switch (forceOrientation)
            {
                default:
                    targetTransform = Vector2.up * (height + 1f);
                    break;

                case direction.left:
                    targetTransform = Vector2.up * (height * bodyHeadRatio) + Vector2.left * (depassement + 1f);
                    break;

                case direction.right:
                    targetTransform = Vector2.up * (height * bodyHeadRatio) + Vector2.right * (depassement + 1f);
                    break;
            }
            if (!instant)
                lookTargetPosition = Vector2.SmoothDamp(lookTargetPosition, targetTransform, ref CurrentHeadVelocity, targetTrackingSpeed, Mathf.Infinity, Time.deltaTime);
            else
                lookTargetPosition = targetTransform;
        }

        points[0].x = 0;
        // The base point is lowered by half the line width.
        points[0].y = -lineRendo.widthMultiplier * 0.5f;
        points[0].z = 0;

        Vector3 bodyHeadPos = new Vector3(0f, bodyHeadRatio * height, 0f);
        Vector3 headPos = lookTargetPosition;

        // Perlin noise is remapped to about -1..1 and then scaled by maxHeadBobbing; instant
        // builds leave it out.
        float headNoiseX = (Mathf.PerlinNoise((Time.time + perlinAdd_X) * HeadBobSpeed, 0) - 0.5f) * 2f;
        float headNoiseY = (Mathf.PerlinNoise(0, (Time.time + perlinAdd_Y) * HeadBobSpeed) - 0.5f) * 2f;
        if (!instant)
        {
            bodyHeadPos.x += headNoiseX * maxHeadBobbing;
            bodyHeadPos.y += headNoiseY * maxHeadBobbing;
        }

        // The head is the neck plus the direction to the target, clamped to the reach. A target 2
        // units right of the neck with a reach of 0.375 puts the head 0.375 to the right.
        points[PointsNbr - 1] = bodyHeadPos + Vector3.ClampMagnitude(headPos - bodyHeadPos, depassement);
        points[PointsNbr - 1].z = points[0].z;

        for (int a = 1; a < PointsNbr; a++)
        {
            // The loop also overwrites the last point, so with CurrentBodyLerp below 1 the tip
            // stops partway along the curve. With 8 points and CurrentBodyLerp 0.5, the tip uses
            // parameter 0.5.
            points[a] = Bezier.GetPoint(points[0], bodyHeadPos, points[PointsNbr - 1], (a / (float)(PointsNbr - 1)) * CurrentBodyLerp);
        }
        lineRendo.SetPositions(points);

        // The face follows that tip but keeps its own depth.
        points[PointsNbr - 1].z = faceTransform.localPosition.z;
        faceTransform.localPosition = points[PointsNbr - 1];
    }

    public bool isFullyUp
    {
        get
        {
            return MathHelpers.Approximate(CurrentBodyLerp, MaxBodyHeight, 0.01f);
        }
    }

    private void Update()
    {
        // In normal mode, body height is eased and the curve rebuilt every frame.
        if (!isRound)
        {
            CurrentBodyLerp = Mathf.SmoothDamp(CurrentBodyLerp, shouldBeUp ? MaxBodyHeight : MinBodyHeight, ref GetUpVelocity, GetUpSpeed, Mathf.Infinity, Time.deltaTime);

            // Only the lowered state turns the component off once it has settled. While up, it
            // keeps running so the head keeps tracking and bobbing. GetUp and GetDown enable it
            // again.
            if (!shouldBeUp && MathHelpers.Approximate(GetUpVelocity, 0f, 0.01f) && MathHelpers.Approximate(CurrentBodyLerp, MinBodyHeight, 0.01f))
            {
                GetUpVelocity = 0;
                CurrentBodyLerp = MinBodyHeight;
                enabled = false;
            }
            UpdateCurveLocal();
        }
        else
        {
            // Once the worm is fully round, Update does nothing but the component stays enabled.
            if (!isFullyRound)
            {
                UpdateRoundBodyTransition();
            }
        }
    }

    [Button(ButtonSizes.Small)]
    [ButtonGroup("_GetUpGroup")]
    public void GetUp()
    {
        shouldBeUp = true;
        enabled = true;
    }

    [Button(ButtonSizes.Small)]
    [ButtonGroup("_GetUpGroup")]
    public void GetDown()
    {
        shouldBeUp = false;
        // When the worm is off screen, the look target snaps at once; the body height still eases
        // in Update.
        if (!vd.isVisible)
        {
            UpdateCurveLocal(true);
        }
        enabled = true;
    }

    private bool UpdateRoundBodyTransition()
    {
        // t is elapsed time over the 0.2 second transition. When it reaches 1, it is clamped, the
        // round collider is turned on and the transition ends.
        float t = duration_roundBodyCurrentTime / duration_roundBodyTransition;
        if (t >= 1f)
        {
            t = 1;
            collider_roundBody.enabled = true;
            isFullyRound = true;
        }
        else
        {
            duration_roundBodyCurrentTime += Time.deltaTime;
        }

        // LerpUnclamped keeps whatever value the easing returns, even outside 0..1.
        transform_roundBody.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0, 1, t));
        Vector3 target_localPos = new Vector3(0f, height, pos_faceTransformBeforeRound.z);
        faceTransform.localPosition = Vector3.Lerp(pos_faceTransformBeforeRound, target_localPos, t);
        for (int a = 0; a < points.Length; a++)
        {
            // Each point blends from its saved shape toward a straight vertical line. Because the
            // division is by points.Length rather than Length - 1, with 8 points the last one ends
            // at 7/8 of height.
            points[a] = Vector3.Lerp(pointsBeforeRound[a], Vector3.Lerp(points[0], Vector3.up * height, (float)a / points.Length), t);
            points[a].z = 0f;
        }
        lineRendo.SetPositions(points);
        return collider_roundBody.enabled;
    }

    [Button(ButtonSizes.Medium)]
    [HideInEditorMode]
    public void PumpItUp()
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_OnPopup, faceTransform, 1f);
        // Pops upward at 3 units per second with a random spin as the round transition begins.
        bodyRb.velocity = Vector2.up * 3f;
        bodyRb.bodyType = RigidbodyType2D.Dynamic;
        bodyRb.AddTorque(UnityEngine.Random.Range(-2f, 2f), ForceMode2D.Impulse);
        isRound = true;
        isFullyRound = false;
        duration_roundBodyCurrentTime = 0f;
        // Saves the face position and the curve shape as the starting state of the transition.
        pos_faceTransformBeforeRound = faceTransform.localPosition;
        expressionModule.ActWithTimer(expressionEnum.surprised, duration_roundBodyTransition);

        for (int a = 0; a < pointsBeforeRound.Length; a++)
        {
            pointsBeforeRound[a] = points[a];
        }

        // Re-enables Update, which now runs the round transition.
        enabled = true;
    }

    public Transform GetLookTarget()
    {
        // The intense target takes priority over the passive one.
        if (LookIntense_TargetTransform)
            return LookIntense_TargetTransform;
        else if (LookPassive_TargetTransform)
            return LookPassive_TargetTransform;
        else
            return null;
    }

    public override void LookIntenselyAt(NPC npc)
    {
        // Aims at the other NPC's eye wrapper when it has eyes, otherwise its face, otherwise its
        // body transform. The stop methods resolve the same transform, so they match what was set.
        LookIntenselyAt(npc.Face ? (npc.Face.eyes ? npc.Face.eyes.wrapper : npc.Face.selfTransform) : npc.bodyTransform);
    }

    public override void LookIntenselyAt(Transform obj)
    {
        LookIntense_TargetTransform = obj;
    }

    public override void LookStopIntense(NPC npc)
    {
        LookStopIntense(npc.Face ? (npc.Face.eyes ? npc.Face.eyes.wrapper : npc.Face.selfTransform) : npc.bodyTransform);
    }

    public override void LookStopIntense(Transform obj)
    {
        // Clears only when the transform matches, so a stop for a different NPC leaves the current
        // target in place.
        if (LookIntense_TargetTransform != obj)
            return;
        LookIntense_TargetTransform = null;
    }

    public override void LookStopIntense()
    {
        LookIntense_TargetTransform = null;
    }

    public override void LookStopPassive()
    {
        LookPassive_TargetTransform = null;
    }

    public override void LookStopPassive(NPC npc)
    {
        LookStopPassive(npc.Face ? (npc.Face.eyes ? npc.Face.eyes.wrapper : npc.Face.selfTransform) : npc.bodyTransform);
    }

    public override void LookStopPassive(Transform obj)
    {
        if (obj != LookPassive_TargetTransform)
        {
            return;
        }
        LookPassive_TargetTransform = null;
    }

    public override void LookVaguelyAt(NPC npc)
    {
        LookPassiveAt(npc.Face ? (npc.Face.eyes ? npc.Face.eyes.wrapper : npc.Face.selfTransform) : npc.bodyTransform);
    }

    public override void LookPassiveAt(Transform obj)
    {
        LookPassive_TargetTransform = obj;
    }

    public override void LookStopAll()
    {
        LookIntense_TargetTransform = LookPassive_TargetTransform = null;
    }

    public override Transform GetIntenseLookTarget()
    {
        return LookIntense_TargetTransform;
    }

    public override Transform GetPassiveLookTarget()
    {
        return LookPassive_TargetTransform;
    }

    [Button(ButtonSizes.Medium)]
    public void Debug_Teleportation()
    {
        Teleport(bodyRb.position + Vector2.right);
    }

    public override void Teleport(Vector2 position, bool forceGround = true, bool setTargetPos = false)
    {
        int attempts = 0;
        bool TeleportationSuccess = false;

        // Up to 4 tries are made, each probing 1 unit higher than the one before.
        while (!TeleportationSuccess && attempts < 4)
        {
            //On test si il n'y a pas déjà du terrain à la position cible + attempts
            int obstaclesCount = Physics2D.OverlapPointNonAlloc(position + attempts * Vector2.up, overlapPointResult, (int)GameManager.Layer_AllObstacles);
            // The probe point is inside an obstacle, so the search moves up and retries.
            if (obstaclesCount > 0)
            {
                TeleportationSuccess = false;
                attempts++;
            }
            else
            {
                //Si tout est bon on cherche un sol depuis le point cible et en remontant un peu

                int hitCount = Physics2D.RaycastNonAlloc(position + attempts * Vector2.up, -Vector2.up, ray_teleportation, 20f, Layers.Bitwise.Ground);

                // Example: a target at (0,0) inside terrain, free space at (0,1) and ground found
                // at y = 0.8 land the body at y = 0.8 on the second try.
                if (hitCount > 0)
                {
                    //On a trouvé un sol pas trop loin : On téléporte et on essaie d'éviter les superpositions (à cause force ground)
                    Vector3 freeGround_TargetPos = ray_teleportation[0].point;
                    // The move is computed as an offset from the transform's position with z
                    // zeroed, then applied to the rigidbody, and any existing velocity is cleared.
                    Vector3 correctionWithOtherTransformOffset = freeGround_TargetPos - bodyRb.transform.position;
                    correctionWithOtherTransformOffset.z = 0f;
                    bodyRb.position = bodyRb.transform.position + correctionWithOtherTransformOffset;
                    bodyRb.velocity = Vector2.zero;
                    // targetPos receives the requested position, not the ground point actually
                    // used.
                    if (setTargetPos)
                        targetPos = position;
                    TeleportationSuccess = true;
                }
                else
                {
                    attempts++;
                }
            }
        }

        // After four failed tries the worm stays where it was; only a successful move wakes a
        // sleeping worm.
        if (!TeleportationSuccess)
        {
            return;
        }
        if (isSleeping)
            Sleep_WakeUp();
    }
}

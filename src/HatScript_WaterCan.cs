/*
 * Runs a watering-can hat as a state machine in Update. LaunchAction makes the NPC stick to and
 * stare at a target and enables the component; the can then unfolds, waters with particles, folds
 * back and calls the stored callback. CurrentLerp, eased in each state, sets how much of a Bezier
 * curve (from LineOrigin to above the target) the line renderer draws, and the can tip rides the
 * end of that line. While the hat is worn, each dab probes the ground ahead; on a fresh spot it
 * plants a recycled flower from the pool and waters it, and the flower grows when the can folds.
 */
using UnityEngine;
using System;

public class HatScript_WaterCan : HatScript
{
    float CurrentTime = 0;
    [Header("Particles : ")]
    public ParticleSystem Particles_Water;
    public SFX_Object SFX_Water;

    [Header("General Settings : ")]
    public WaterCanState CurrentState = WaterCanState.RESTING;

    float Duration_Unfolding = 0.7f;
    float Duration_Watering = 1;
    float Duration_Folding = 0.6f;

    /// <summary>
    /// Stays at 0 while resting, rises to 1 as the can unfolds and falls back while folding.
    /// LateUpdate scales the sampled curve by it.
    /// </summary>
    float CurrentLerp = 0f;

    [Header("Plants : ")]
    public FlowerToGrow[] flowers;
    public SFX_Object SFX_OnGrow;
    /// <summary>
    /// Slot in flowers used by the latest planting; PlantFlower advances it before use.
    /// </summary>
    int flowerIndex = 0;
    int actualFlower = 0;
    Vector2 lastFlowerLocation = Vector2.zero;

    [Serializable] public class FlowerToGrow
    {
        public Flower flower;
        public AutoJuicer autoJuicer;
        public bool isUp;
        public Vector2 location = Vector2.zero;
    }

    RaycastHit2D[] rayHit = new RaycastHit2D[1];
    void TryForFlowerLocation()
    {
        // Dabs are ignored while the can is mid-action, since the component is enabled only from
        // StartWatering until it returns to RESTING.
        if (enabled)
            return;
        // Casts down up to 2 units on the Ground layer, starting 1.75 units along x (scaled by the
        // NPC's velocityDirection) from its body.
        int i = Physics2D.RaycastNonAlloc(npc.bodyTransform.position + Vector3.right*(float)npc.velocityDirection*1.75f,Vector2.down,rayHit,2,Layers.Bitwise.Ground);
        if (i <= 0)
            return;
        // A spot within 1.5 units of any flower's stored location is rejected, so flowers do not
        // stack.
        for (int j = 0; j < flowers.Length; j++)
        {
            if(Vector2.Distance(rayHit[0].point,flowers[j].location) < 1.5f)
                return;
        }
        lastFlowerLocation = rayHit[0].point;
        PlantFlower(rayHit[0].point);
        // GrowFlower is passed as the callback, so the flower appears only when folding finishes.
        LaunchAction(npc,flowers[flowerIndex].flower.transform,GrowFlower);
    }

    public override void OnSpawn(Piku piku)
    {
        npc = piku;
        piku.Event_OnDab += TryForFlowerLocation;
        base.OnSpawn(piku);
    }

    public override void OnDespawn(Piku piku)
    {
        piku.Event_OnDab -= TryForFlowerLocation;
        base.OnDespawn(piku);
    }

    public override void LaunchAction(NPC npc, Transform target = null, Action<NPC, int> OnActionEnd = null)
    {
        this.npc = npc;
        this.target = target;
        if (OnActionEnd == null)
            hasCallback = false;
        else
        {
            this.OnActionEnd = OnActionEnd;
            hasCallback = true;
        }
        StartWatering(npc, target);
    }

    void StartWatering(NPC npc, Transform target)
    {
        // Watering is refused during dialogue, pause or an open menu. The state and enabled flag
        // stay as they were, so the stored callback is not called.
        if (GameManager.dialogueIsPlaying) return;
        if (GameManager.isPausing) return;
        if (GameManager.OpenedMenu > 0) return;

        CurrentState = WaterCanState.UNFOLDING;
        CurrentTime = 0;
        CurrentLerp = 0;
        npc.BehaviorStart_StickToWithOrientation(target);
        npc.LookIntenselyAt(target);
        // Enabling the component starts Update and LateUpdate, which drive the rest of the action.
        enabled = true;
    }

    void PlantFlower(Vector2 position)
    {
        // Round robin through the pool. With 3 flowers and flowerIndex starting at 0, plantings
        // use slots 1, 2, 0, 1 and so on, reusing the oldest flower.
        flowerIndex++;
        if(flowerIndex >= flowers.Length) flowerIndex = 0;
        // A slot already in use gets a puff at its old spot before it moves.
        if (flowers[flowerIndex].isUp) ScreenEffects.S.LaunchSmallPuff(flowers[flowerIndex].flower.middleObject.position);


        flowers[flowerIndex].location = position;
        Vector3 positionToGo = position;
        // Only x and y come from the ground hit; the flower keeps its own depth.
        positionToGo.z = flowers[flowerIndex].flower.transform.position.z;
        flowers[flowerIndex].flower.transform.position = positionToGo;
        flowers[flowerIndex].flower.gameObject.SetActive(false);

        flowers[flowerIndex].autoJuicer.KillAll();
        flowers[flowerIndex].autoJuicer.animatedTransform.localScale = new Vector3(0, 0, 1);
        flowers[flowerIndex].isUp = true;
    }

    void GrowFlower(NPC npc, int param)
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_OnGrow, flowers[flowerIndex].autoJuicer.animatedTransform.position);
        flowers[flowerIndex].flower.gameObject.SetActive(true);
        flowers[flowerIndex].autoJuicer.Launch_Scale(Vector3.one * -1, 0.45f, AutoJuicer.EasingTypes.SPRING);
    }

    public void Update()
    {
        switch (CurrentState)
        {
            case WaterCanState.RESTING:
                // Resting turns the component off, which also stops LateUpdate from redrawing the
                // line.
                enabled = false;
                break;
            case WaterCanState.UNFOLDING:
                float t = CurrentTime / Duration_Unfolding;
                // After 0.7 s t reaches 1, watering starts and the timer resets. That last frame
                // clamps t so CurrentLerp lands exactly on 1.
                if (t >= 1)
                {
                    t = 1;
                    CurrentState = WaterCanState.WATERING;
                    Particles_Water.Play();
                    GameManager.SoundSystem.PlayW_SFX(SFX_Water, waterCan_Top.position);
                    CurrentTime = 0;
                }
                else
                    CurrentTime += Time.deltaTime;
                CurrentLerp = EasingFunction.EaseOutQuart(0, 1, t);

                break;
            case WaterCanState.WATERING:
                // After 1 s of watering the emitter stops, but folding waits until every particle
                // has died out.
                if (CurrentTime >= Duration_Watering)
                {
                    if (Particles_Water.isPlaying)
                        Particles_Water.Stop();
                    if (Particles_Water.particleCount > 0)
                        break;
                    CurrentState = WaterCanState.FOLDING;
                    CurrentTime = 0;
                }
                else
                    CurrentTime += Time.deltaTime;
                break;
            case WaterCanState.FOLDING:
                float t2 = CurrentTime / Duration_Folding;
                // When folding ends, the callback runs first; then the NPC stops staring and
                // regains input, unless a dialogue is playing.
                if (t2 >= 1)
                {
                    t2 = 1;
                    CurrentTime = 0;
                    CurrentState = WaterCanState.RESTING;
                    if (hasCallback)
                        OnActionEnd(npc, 0);
                    npc.LookStopIntense(target);
                    if (!GameManager.dialogueIsPlaying) npc.PlayerInput();
                }
                else
                    CurrentTime += Time.deltaTime;
                // EaseOutBounce is inverted, so the line shrinks from full length to 0 with a
                // bounce.
                CurrentLerp = 1-EasingFunction.EaseOutBounce(0, 1, t2);
                break;
        }
    }

    [Header("Line : ")]
    public int PointsNbr = 8;
    public LineRenderer lineRendo;
    Vector3[] points;

    public Transform waterCan_Top;
    public Transform LineOrigin;

    Vector2[] curvePoints = new Vector2[4];

    void Start()
    {
        points = new Vector3[PointsNbr];
        lineRendo.positionCount = PointsNbr;
    }

    /// <summary>
    /// Builds the four control points in LineOrigin's local space. The curve starts at the origin
    /// and ends 2 units above the target. The two middle controls share one height: 2 above the
    /// origin when the origin is higher than the target, else 4 above the target. The third control
    /// is shifted 0.25 to the side of the target away from the NPC.
    /// </summary>
    public void UpdateCurve()
    {
        curvePoints[0] = Vector2.zero;
        curvePoints[3] = LineOrigin.InverseTransformPoint(target.position + Vector3.up * 2);
        float yPoint = LineOrigin.position.y > target.position.y ? LineOrigin.position.y + 2 : target.position.y + 4;
        curvePoints[1].x = LineOrigin.position.x;
        curvePoints[1].y = yPoint;
        curvePoints[1] = LineOrigin.InverseTransformPoint(curvePoints[1]);
        curvePoints[2].x = target.position.x + (npc.bodyRb.position.x > target.position.x ? -0.25f : 0.25f);
        curvePoints[2].y = yPoint; 
        curvePoints[2] = LineOrigin.InverseTransformPoint(curvePoints[2]);
    }
    void LateUpdate()
    {
        UpdateCurve();
        for (int i = 0; i < points.Length; i++)
            points[i] = GetPoint((float)i/ (float)(PointsNbr-1)*CurrentLerp);
        UpdateLineRenderer();

        // The can tip sits on the last point and faces along the last segment, converted to a
        // world direction.
        waterCan_Top.localPosition = points[points.Length - 1];
        waterCan_Top.localRotation = Quaternion.LookRotation(Vector3.forward, transform.TransformDirection(points[points.Length - 1] - points[points.Length - 2]));
    }

    public Vector2 GetPoint(float lerp)
    {
        return Bezier.GetPoint(curvePoints[0],curvePoints[1],curvePoints[2],curvePoints[3],lerp);
    }

    void UpdateLineRenderer()
    {
        lineRendo.SetPositions(points);
    }

    Quaternion GetAngle(Transform origin, Transform target)
    {
        Vector2 direction = target.position - origin.position;
        direction.Normalize();
        return Quaternion.LookRotation(Vector3.forward, direction);
    }

    public enum WaterCanState
    {
        RESTING,
        UNFOLDING,
        WATERING,
        FOLDING,
    }
}

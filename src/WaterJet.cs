/*
 * Animates a water jet drawn as a two-point LineRenderer from the origin up to a height, with an
 * EdgeCollider2D scaled from zero to full size and a buoyancy effector whose surface is set to
 * maxHeight. In AUTONOMOUS mode a SingleUseButton calls Launch, and Update steps a timed state
 * machine through growing, pausing for StayDuration, shrinking and resting; resting resets the
 * button. In CONTINUOUS mode a GroundButton's press and release move a 0 to 1 lerp up or down at
 * Continuous_GrowSpeed. Both paths drive the line end, collider scale, particle position and
 * looping sound multiplier from one value, and Update disables itself once the motion ends.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class WaterJet : MonoBehaviour
{
    [Title("Parameters")]
    public WaterJetType BehaviourType;

    // AUTONOMOUS
    [ShowIf("BehaviourType", WaterJetType.AUTONOMOUS)]
    public float GrowDuration = 0.5F;
    [ShowIf("BehaviourType", WaterJetType.AUTONOMOUS)]
    public float StayDuration = 2F;
    [ShowIf("BehaviourType", WaterJetType.AUTONOMOUS)]
    public SingleUseButton singleUseButton;

    // CONTINUOUS
    [ShowIf("BehaviourType", WaterJetType.CONTINUOUS)]
    public GroundButton groundButton;
    [ShowIf("BehaviourType", WaterJetType.CONTINUOUS)]
    public float Continuous_GrowSpeed = 2F;

    // COMMON
    [Space]
    public float maxHeight;

    [Title("References")]
    public LineRenderer lineRenderer;
    public EdgeCollider2D edgeCollider;
    public BuoyancyEffector2D buoycancyEffector;
    public ParticleSystem particles;
    public Transform particlesTransform;

    [Title("Audio")]
    public SFX_Object SFX_OnStart;
    public SFX_Object SFX_WaterLoop;

    public enum WaterJetType
    {
        AUTONOMOUS,
        CONTINUOUS
    }

    enum WaterJetState
    {
        RESTING,
        GROWING,
        PAUSING,
        SHRINKING
    }

    /// <summary>
    /// points[0] stays at the local origin; only points[1].y changes, and it holds the jet's
    /// current height.
    /// </summary>
    Vector3[] points = { Vector3.zero, Vector3.zero };
    /// <summary>
    /// Collider endpoints are fixed at 0 and maxHeight in Start; the collider transform's scale,
    /// not these points, follows the jet height.
    /// </summary>
    Vector2[] colliderPoints = { Vector2.zero, Vector2.zero };

    /// <summary>
    /// Seconds spent in the current autonomous state, reset to 0 at each timed state change.
    /// </summary>
    float CurrentTime = 0F;
    WaterJetState CurrentState;

    bool Continuous_ShouldBeUp = false;
    float Continuous_CurrentLerp = 0F;

    private SoundSystem_SFXPlayer SP;

    void Continuous_Pushed(bool instant = false)
    {
        // A new, initially silent loop is created only from rest; pressing again while shrinking
        // keeps the existing loop and its current multiplier.
        if (CurrentState == WaterJetState.RESTING)
        {
            if (SP) { SP.Stop(); }
            SP = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_WaterLoop, transform, 0F);
        }

        GameManager.SoundSystem.PlayW_SFX(SFX_OnStart, transform.position, 1F);
        particles.Play();
        CurrentState = WaterJetState.GROWING;
        Continuous_ShouldBeUp = true;
        enabled = true;
        edgeCollider.enabled = true;
        // Rounded caps are shown only while the jet has height; reaching rest sets them back to 0.
        lineRenderer.numCapVertices = 15;
    }

    void Continuous_Unpushed(bool instant = false)
    {
        CurrentState = WaterJetState.SHRINKING;
        Continuous_ShouldBeUp = false;
        enabled = true;
    }

    void Start()
    {
        if (BehaviourType == WaterJetType.AUTONOMOUS && singleUseButton)
        {
            singleUseButton.Event_ON += Launch;
        }
        else if (BehaviourType == WaterJetType.CONTINUOUS && groundButton)
        {
            groundButton.Event_ON += Continuous_Pushed;
            groundButton.Event_OFF += Continuous_Unpushed;
        }

        lineRenderer.SetPositions(points);

        edgeCollider.enabled = false;
        // The surface level is set once to the full height; afterwards only the collider's scale
        // and enabled flag change.
        buoycancyEffector.surfaceLevel = maxHeight;
        // Starts at zero scale so a resting jet's collider has no extent.
        edgeCollider.transform.localScale = Vector3.zero;
        colliderPoints[1] = Vector2.up * maxHeight;
        edgeCollider.points = colliderPoints;
    }

    void Update()
    {
        if (BehaviourType == WaterJetType.AUTONOMOUS)
        {
            Update_Autonomous();
        }
        else
        {
            Update_Continuous();
        }
    }

    void Update_Continuous()
    {
        if (Continuous_ShouldBeUp)
        {
            // MoveTowards at Continuous_GrowSpeed per second: with the default 2, full height
            // takes 0.5 seconds from rest, and a release partway reverses from the current value.
            Continuous_CurrentLerp = Mathf.MoveTowards(Continuous_CurrentLerp, 1F, Time.deltaTime * Continuous_GrowSpeed);

            points[1].y = Mathf.Lerp(0F, maxHeight, Continuous_CurrentLerp);
            lineRenderer.SetPositions(points);
            edgeCollider.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Continuous_CurrentLerp);
            particlesTransform.localPosition = points[1];

            if (SP) { SP.SetMultiplier(Continuous_CurrentLerp); }

            if (Continuous_CurrentLerp >= 1F)
            {
                // At full height Update stops, leaving the sound at multiplier 1 until the button
                // is released.
                enabled = false;
                CurrentState = WaterJetState.PAUSING;
            }
        }
        else
        {
            Continuous_CurrentLerp = Mathf.MoveTowards(Continuous_CurrentLerp, 0F, Time.deltaTime * Continuous_GrowSpeed);

            points[1].y = Mathf.Lerp(0F, maxHeight, Continuous_CurrentLerp);
            lineRenderer.SetPositions(points);
            edgeCollider.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Continuous_CurrentLerp);
            particlesTransform.localPosition = points[1];

            if (SP) { SP.SetMultiplier(Continuous_CurrentLerp); }

            // Particles, caps, collider and sound are shut off only once the jet is fully down.
            if (Continuous_CurrentLerp <= 0F)
            {
                enabled = false;
                particles.Stop();
                lineRenderer.numCapVertices = 0;
                CurrentState = WaterJetState.RESTING;
                edgeCollider.enabled = false;
                if (SP)
                {
                    SP.Stop();
                    SP = null;
                }
            }
        }
    }

    void Update_Autonomous()
    {
        switch (CurrentState)
        {
            case WaterJetState.RESTING:
                {
                    // Resting re-arms the single-use button so the jet can be launched again.
                    if (singleUseButton) { singleUseButton.Reset(); }

                    edgeCollider.enabled = false;
                    lineRenderer.numCapVertices = 0;
                    enabled = false;
                    particles.Stop();
                    if (SP)
                    {
                        SP.Stop();
                        SP = null;
                    }
                }
                break;

            case WaterJetState.GROWING:
                {
                    // l is computed before CurrentTime advances, so the frame that reaches
                    // GrowDuration applies exactly l = 1; for example, with GrowDuration 0.5 and
                    // CurrentTime 0.25, l is 0.5 and the jet stands at half of maxHeight.
                    float l = CurrentTime / GrowDuration;

                    if (l >= 1F)
                    {
                        l = 1F;
                        CurrentTime = 0F;
                        CurrentState = WaterJetState.PAUSING;
                    }
                    else
                    {
                        CurrentTime += Time.deltaTime;
                    }

                    points[1].y = Mathf.Lerp(0, maxHeight, l);
                    lineRenderer.SetPositions(points);
                    edgeCollider.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, l);
                    particlesTransform.localPosition = points[1];

                    if (SP) { SP.SetMultiplier(l); }
                }
                break;

            case WaterJetState.PAUSING:
                {
                    CurrentTime += Time.deltaTime;

                    if (CurrentTime >= StayDuration)
                    {
                        CurrentState = WaterJetState.SHRINKING;
                        CurrentTime = 0F;
                    }
                }
                break;

            case WaterJetState.SHRINKING:
                {
                    float l = CurrentTime / GrowDuration;

                    if (l >= 1F)
                    {
                        CurrentTime = 0F;
                        CurrentState = WaterJetState.RESTING;
                    }
                    else
                    {
                        CurrentTime += Time.deltaTime;
                    }

                    // Mathf.Lerp clamps l to 1, so the last shrinking frame lands at height 0 and
                    // zero scale before RESTING runs on the next frame.
                    points[1].y = Mathf.Lerp(maxHeight, 0, l);
                    particlesTransform.localPosition = points[1];
                    lineRenderer.SetPositions(points);
                    edgeCollider.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, l);
                    SP.SetMultiplier(1F - l);
                }
                break;
        }
    }

    public void Launch(bool instant = false)
    {
        // A launch while the jet is still animating is ignored; only reaching rest, which disables
        // the component, allows another one.
        if (enabled) { return; }
        if (SP)
        {
            SP.Stop();
        }
        particlesTransform.localPosition = points[1];
        SP = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_WaterLoop, transform, 0F);
        edgeCollider.enabled = true;
        enabled = true;
        lineRenderer.numCapVertices = 15;
        CurrentState = WaterJetState.GROWING;
        particles.Play();
        // The shake lasts 90% of the grow time, 0.45 s for the default GrowDuration of 0.5.
        LevelSpecific.S.PikuCam.Shake(GrowDuration * 0.9f, 2F);
    }

    public void ForceShrink(bool instant = false)
    {
        // Mirrors the elapsed grow time so shrinking starts from the current height: with
        // GrowDuration 0.5 and 0.2 s grown (40%), CurrentTime becomes 0.3, giving l 0.6 and a
        // height of 40% of maxHeight.
        if (CurrentState == WaterJetState.GROWING) { CurrentTime = Mathf.Max(GrowDuration - CurrentTime, 0F); }
        else if (CurrentState == WaterJetState.PAUSING) { CurrentTime = 0F; }
        // A resting jet stays resting; clearing Continuous_ShouldBeUp makes Update_Continuous
        // shrink in continuous mode as well.
        if (CurrentState != WaterJetState.RESTING) { CurrentState = WaterJetState.SHRINKING; }
        Continuous_ShouldBeUp = false;
        enabled = true;
        // The collider is cut at once rather than following the shrinking jet.
        edgeCollider.enabled = false;
    }


#region DEBUG
    public bool DrawDebug = true;
    private void OnDrawGizmos()
    {
        if (!DrawDebug) { return; }
        // Shows the jet's full reach from the object's position.
        GizmosX.DrawPointingArrow(transform.position, transform.position + Vector3.up * maxHeight, 1F, Color.blue);
    }
#endregion
}

/*
 * The giant robot of the boss stage. Each fixed step its rigidbody moves toward desiredPosition
 * (which starts where it stands). Its two attacks are coroutines the boss manager yields on:
 * _LaunchBridgeDestruction shakes the intact bridge segment under Piku as a warning and then drops
 * it; _LaunchLaser charges a beam from laserOrigin at pos_laserStart and sweeps its end to
 * pos_laserEnd, killing a player whose body the beam crosses (the attack stops there). RepairBridge
 * brings every fallen segment back.
 */
using System.Collections;
using UnityEngine;

public class HQ_Boss_GiantRobot : MonoBehaviour
{
    public Rigidbody2D rb;
    public Vector2 desiredPosition;
    public float followSharpness = 5f;
    public Transform pos_centerRobot;
    public AutoJuicer autoJuicer;

    [Header("Bridge destruction")]
    public HQ_Boss_BridgeSegment[] bridgeSegments;
    public float warningDuration = 0.75f;
    public float afterBreakDuration = 0.5f;
    public Vector3 warningShake = new Vector3(0.05f, 0.05f, 0f);
    public SFX_Object SFX_BridgeBreak;

    [Header("Laser")]
    public Transform laserOrigin;
    public LineRenderer laserLine;
    public Transform pos_laserStart;
    public Transform pos_laserEnd;
    public float laserChargeDuration = 1f;
    public float laserSweepDuration = 2f;
    public float laserChargeWidth = 0.1f;
    public LayerMask laserMask = -1;
    public SFX_Object SFX_LaserCharge;
    public SFX_Object SFX_LaserFire;

    private void Start()
    {
        if (rb == null)
            rb = GetComponent<Rigidbody2D>();
        desiredPosition = rb.position;

        if (laserLine != null)
            laserLine.enabled = false;
    }

    private void FixedUpdate()
    {
        float share = 1f - Mathf.Exp(-followSharpness * Time.fixedDeltaTime);
        rb.MovePosition(Vector2.Lerp(rb.position, desiredPosition, share));
    }

    #region Bridge

    // The resting segment whose centre is nearest Piku's x, or -1 when none is left.
    public int GetSegmentUnderPiku()
    {
        float pikuX = LevelSpecific.S.Piku.bodyTransform.position.x;
        int best = -1;
        float bestDistance = Mathf.Infinity;
        for (int i = 0; i < bridgeSegments.Length; i++)
        {
            if (bridgeSegments[i].CurrentState != HQ_Boss_BridgeSegment.BridgeSegmentState.RESTING)
                continue;

            float distance = Mathf.Abs(bridgeSegments[i].rb.position.x - pikuX);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = i;
            }
        }
        return best;
    }

    public IEnumerator _LaunchBridgeDestruction()
    {
        int index = GetSegmentUnderPiku();
        if (index < 0)
            yield break;

        HQ_Boss_BridgeSegment segment = bridgeSegments[index];
        segment.CurrentState = HQ_Boss_BridgeSegment.BridgeSegmentState.SHAKING;
        if (segment.autoJuicer != null)
            segment.autoJuicer.Launch_Shake(warningShake, warningDuration);
        if (autoJuicer != null)
            autoJuicer.Launch_Shake(warningShake, warningDuration);

        for (float t = 0f; t < warningDuration; t += Time.deltaTime)
            yield return null;

        segment.Break();
        if (SFX_BridgeBreak != null)
            GameManager.SoundSystem.PlayW_SFX(SFX_BridgeBreak, segment.rb.position);

        for (float t = 0f; t < afterBreakDuration; t += Time.deltaTime)
            yield return null;
    }

    public void RepairBridge()
    {
        for (int i = 0; i < bridgeSegments.Length; i++)
        {
            // A segment still shaking never fell: it just settles again.
            if (bridgeSegments[i].CurrentState == HQ_Boss_BridgeSegment.BridgeSegmentState.SHAKING)
                bridgeSegments[i].CurrentState = HQ_Boss_BridgeSegment.BridgeSegmentState.RESTING;
            else
                bridgeSegments[i].Reappear();
        }
    }

    #endregion

    #region Laser

    public IEnumerator _LaunchLaser()
    {
        Vector2 start = pos_laserStart.position;
        Vector2 end = pos_laserEnd.position;

        if (SFX_LaserCharge != null)
            GameManager.SoundSystem.PlayW_SFX(SFX_LaserCharge, laserOrigin.position);
        SetBeam(start, laserChargeWidth);
        for (float t = 0f; t < laserChargeDuration; t += Time.deltaTime)
        {
            SetBeam(start, laserChargeWidth);
            yield return null;
        }

        if (SFX_LaserFire != null)
            GameManager.SoundSystem.PlayW_SFX(SFX_LaserFire, laserOrigin.position);

        float time = 0f;
        while (true)
        {
            float f = laserSweepDuration > 0f ? Mathf.Clamp01(time / laserSweepDuration) : 1f;
            Vector2 target = Vector2.Lerp(start, end, EasingFunction.EaseInOutSine(0f, 1f, f));
            SetBeam(target, 1f);

            Piku hitPiku = GetPikuOnBeam(target);
            if (hitPiku != null)
            {
                hitPiku.Kill();
                break;
            }

            if (f >= 1f)
                break;

            yield return null;
            time += Time.deltaTime;
        }

        if (laserLine != null)
            laserLine.enabled = false;
    }

    // A living player whose body lies on the beam from laserOrigin to target, or null.
    public Piku GetPikuOnBeam(Vector2 target)
    {
        RaycastHit2D[] hits = Physics2D.LinecastAll(laserOrigin.position, target, laserMask);
        for (int i = 0; i < hits.Length; i++)
        {
            Piku piku;
            if (LevelSpecific.S.IsPiku(hits[i].collider, out piku) && !piku.isDead)
                return piku;
        }
        return null;
    }

    private void SetBeam(Vector2 target, float width)
    {
        if (laserLine == null)
            return;

        laserLine.enabled = true;
        laserLine.widthMultiplier = width;
        laserLine.positionCount = 2;
        laserLine.SetPosition(0, laserOrigin.position);
        laserLine.SetPosition(1, new Vector3(target.x, target.y, laserOrigin.position.z));
    }

    #endregion
}

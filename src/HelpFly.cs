/*
 * Moves a fly that hovers near Piku on the side facing a target, as a state machine in
 * FixedUpdate. StartTracking enables the fly and StopTracking hides and disables it. In between,
 * the fly appears with a puff and follows Piku, hides while Piku is in a house, and flies away
 * once Piku is within DisappearDistance of the target. It reappears once Piku is more than twice
 * that distance away.
 */
using UnityEngine;

public class HelpFly : MonoBehaviour
{
    public Piku piku;
    public Fly fly;
    public CustomBounds flyBounds;
    public Transform target;

    public HelpFlyState CurrentState;
    public MeshRenderer[] FlyRenderers;

    public Vector2 CurrentVelocity = Vector2.zero;
    public float MinRadiusToPiku = 5;
    public float DisappearDistance = 5;

    public SFX_Object SFX_Puff;
    bool disableNextPuff;

    public void StartTracking(Piku piku, Transform target)
    {
        this.piku = piku;
        this.target = target;
        // Only a resting fly picks a new starting state; calling again while it is active just
        // swaps Piku and the target.
        if(CurrentState == HelpFlyState.RESTING)
        {
            if (piku.CurrentHouse) 
            {
                CurrentState = HelpFlyState.INHOUSE;
                DisableRenderers();
            }
            else CurrentState = HelpFlyState.SPAWN;
        }
        fly.enabled = true;
        enabled = true;
    }
    public void StopTracking()
    {
        // Only a visible, tracking fly gets a puff when tracking stops.
        if(CurrentState == HelpFlyState.TRACKING)
        {
            ScreenEffects.S.LaunchSmallPuff(fly.bodyWrapper.position);
        }

        CurrentState = HelpFlyState.RESTING;
        DisableRenderers();
        fly.enabled = false;
        enabled = false;
    }

    public void DisableRenderers()
    {
        for (int i = 0; i < FlyRenderers.Length; i++)
            FlyRenderers[i].enabled = false;
    }
    public void EnableRenderers()
    {
        for (int i = 0; i < FlyRenderers.Length; i++)
            FlyRenderers[i].enabled = true;
    }

    void FixedUpdate()
    {
        switch (CurrentState)
        {
            case HelpFlyState.SPAWN:
                CurrentVelocity = Vector2.zero;
                // Places the fly at once along the direction from the fly to the target, measured
                // from Piku. The radius swings between MinRadiusToPiku and 90% of the camera's
                // minimum circle radius; PingPong on Time.time × 0.4 makes one full swing out and
                // back take 5 s.
                Vector3 pos = piku.bodyTransform.position + (target.position - fly.selfTransform.position).normalized * Mathf.Lerp(MinRadiusToPiku, LevelSpecific.S.PikuCam.minCircleRadius * 0.9f, Mathf.PingPong(Time.time * 0.4f, 1f));
                // Both placing states use a fixed depth of -5 for the fly.
                pos.z = -5;
                fly.selfTransform.position = pos;
                CurrentState = HelpFlyState.TRACKING;
                // A respawn after leaving a house skips the sound once, but the visual puff still
                // plays.
                if (disableNextPuff)
                    disableNextPuff = false;
                else if(SFX_Puff)
                    GameManager.SoundSystem.PlayW_SFX(SFX_Puff, pos);
                ScreenEffects.S.LaunchSmallPuff(fly.bodyWrapper.position);
                EnableRenderers();
                break;
            case HelpFlyState.TRACKING:
                float t = Mathf.PingPong(Time.time * 0.4f, 1f);
                Vector3 pos2 = piku.bodyTransform.position + (target.position - fly.selfTransform.position).normalized * Mathf.Lerp(MinRadiusToPiku, LevelSpecific.S.PikuCam.minCircleRadius*0.9f, t);
                // Smoothed toward the goal over about 0.5 s using CurrentVelocity, which SPAWN and
                // FLYINGAWAY reset to zero.
                pos2 = Vector2.SmoothDamp(fly.selfTransform.position,pos2, ref CurrentVelocity, 0.5f,float.PositiveInfinity, Time.fixedDeltaTime);
                pos2.z = -5;
                fly.selfTransform.position = pos2;
                if (piku.CurrentHouse)
                {
                    CurrentState = HelpFlyState.INHOUSE;
                    DisableRenderers();
                }
                else if(Vector2.Distance(piku.bodyTransform.position, target.position) < DisappearDistance)
                {
                    CurrentState = HelpFlyState.FLYINGAWAY;
                }
                break;
            case HelpFlyState.INHOUSE:
                if (!piku.CurrentHouse)
                {
                    disableNextPuff = true;
                    CurrentState = HelpFlyState.SPAWN;
                }
                break;
            case HelpFlyState.FLYINGAWAY:
                // Flying away lasts one physics step: a puff, hidden renderers and a switch to
                // RESTING, which keeps the component running so the fly can respawn.
                if(SFX_Puff)
                    GameManager.SoundSystem.PlayW_SFX(SFX_Puff, fly.bodyWrapper.position, 0.5f);
                ScreenEffects.S.LaunchSmallPuff(fly.bodyWrapper.position);
                DisableRenderers();
                CurrentState = HelpFlyState.RESTING;
                CurrentVelocity = Vector2.zero;
                break;
            case HelpFlyState.RESTING:
                // The gap between the two thresholds stops flicker at the edge: with
                // DisappearDistance 5, the fly leaves under 5 units and returns only past 10.
                if(Vector2.Distance(piku.bodyTransform.position, target.position) > DisappearDistance*2)
                {
                    CurrentState = HelpFlyState.SPAWN;
                }
                break;
        }
    }

    public enum HelpFlyState
    {
        SPAWN,
        TRACKING,
        INHOUSE,
        FLYINGAWAY,
        RESTING
    }
}

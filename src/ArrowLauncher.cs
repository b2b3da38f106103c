/*
 * Runs an arrow turret that loops through a pool of arrow bodies in three phases: slide the
 * current arrow out to its ready offset (SETTING), wait (PAUSING), fire it along the launcher's
 * right axis, then wait again (LAUNCHING). Update drives the loop, and CurrentTime is reset to
 * zero on every phase change. Each arrow reports its hits back through OnCollision, which plays
 * the hit particles, may kill the Piku, and parks the arrow beside the launcher again. The loop
 * runs only while pikuCount says a Piku is inside the trigger, and the last exit stops it at the
 * next firing point rather than at once.
 */
using UnityEngine;

public class ArrowLauncher : MonoBehaviour
{
    /// <summary>
    /// Starts in SETTING, so the first cycle slides an arrow out before any pause or shot.
    /// </summary>
    private ArrowLaunchState state = ArrowLaunchState.SETTING;
    public Transform selfTransform;

    public float RespawnDuration = 0.25f;
    public float PauseBeforeShoot = 0.75f;
    public float PauseAfterShoot = 0.25f;
    public float ArrowVelocity = 10f;
    public int NextIndex = 1;
    public float ReadyOffset = 0.5f;

    public Arrow[] ArrowPool;
    public Transform DeathCheckpoint;

    public int CurrentIndex;
    private float CurrentTime;

    public ParticleSystem hitParticles;
    public Transform hitParticles_Transform;

    private void Start()
    {
        // The first arrow starts at the ready offset and every other arrow at the 0.2 parking
        // spot, which ResetArrow also uses.
        ArrowPool[0].rb.position = selfTransform.position + (selfTransform.right * ReadyOffset);
        ArrowPool[0].Deactivate();
        ArrowPool[0].launcher = this;

        for (int i = 1; i < ArrowPool.Length; i++)
        {
            ArrowPool[i].launcher = this;
            ArrowPool[i].rb.position = selfTransform.position + (selfTransform.right * 0.2f);
            ArrowPool[i].Deactivate();
        }

        // With no Piku counted yet the launcher stays idle; OnPikuEnter turns it back on.
        if(pikuCount == 0)
        {
            enabled = false;
        }
    }
    
    public void OnCollision(Collision2D collision, Arrow arrow)
    {
        // Only the first contact point is used, and its z is forced to -5 whatever the contact
        // depth.
        Vector3 position = collision.contacts[0].point;
        position.z = -5f;

        hitParticles_Transform.position = position;
        hitParticles.Play();     

        // The kill targets LevelSpecific.S.lastAskedPiku rather than an object taken from the
        // collision, and is skipped when that one is already dead.
        if (collision.collider.IsPiku() && !LevelSpecific.S.lastAskedPiku.isDead)
        {
            LevelSpecific.S.lastAskedPiku.Kill(DeathCheckpoint);
        }

        ResetArrow(arrow);
    }

    private void LaunchNextArrow()
    {
        ArrowPool[CurrentIndex].Activate();
        ArrowPool[CurrentIndex].rb.velocity = selfTransform.right * ArrowVelocity;

        GameManager.SoundSystem.PlayW_SFX(SFX_OnLaunch, ArrowPool[CurrentIndex].rb.transform, 1);

        // Both indices wrap to 0 at the pool length; with 3 arrows, CurrentIndex goes 0, 1, 2, 0.
        CurrentIndex++;
        NextIndex++;

        if(CurrentIndex >= ArrowPool.Length)
        {
            CurrentIndex = 0;
        }

        if(NextIndex >= ArrowPool.Length)
        {
            NextIndex = 0;
        }
    }

    private void ResetArrow(Arrow arrow)
    {
        arrow.Deactivate();

        // Clearing both velocities stops the parked arrow from drifting after it is deactivated.
        arrow.rb.velocity = Vector2.zero;
        arrow.rb.angularVelocity = 0f;

        arrow.rb.MovePosition(selfTransform.position + (selfTransform.right * 0.2f));
    }

    private void Update()
    {
        switch (state)
        {
            case ArrowLaunchState.PAUSING:

                if(CurrentTime >= PauseBeforeShoot)
                {
                    // The stop is checked only once the pause has elapsed, so the state stays
                    // PAUSING with the timer full; after OnPikuEnter re-enables it, the very next
                    // frame fires.
                    if (ShouldDisable)
                    {
                        ShouldDisable = false;
                        enabled = false;
                        return;
                    }

                    // The SETTING lerp ends before t reaches 1, so the arrow is snapped to the
                    // exact ready offset before it is fired.
                    ArrowPool[CurrentIndex].rb.MovePosition(selfTransform.position + (selfTransform.right * ReadyOffset));

                    LaunchNextArrow();
                    state = ArrowLaunchState.LAUNCHING;
                    CurrentTime = 0f;
                }
                else
                {
                    CurrentTime += Time.deltaTime;
                }

                break;

            case ArrowLaunchState.LAUNCHING:

                if(CurrentTime >= PauseAfterShoot)
                {
                    state = ArrowLaunchState.SETTING;
                    CurrentTime = 0f;
                }
                else
                {
                    CurrentTime += Time.deltaTime;
                }

                break;

            case ArrowLaunchState.SETTING:

                if(CurrentTime >= RespawnDuration)
                {
                    state = ArrowLaunchState.PAUSING;
                    CurrentTime = 0f;
                }
                else
                {
                    // t runs from 0 toward 1; with RespawnDuration 0.25, CurrentTime 0.125 gives t
                    // = 0.5.
                    float t = (CurrentTime / RespawnDuration);
                    // The lerp starts at the launcher's own position, not at the 0.2 parking spot,
                    // and eases out to ReadyOffset along the right axis.
                    ArrowPool[CurrentIndex].rb.MovePosition(Vector2.Lerp(selfTransform.position, selfTransform.position + selfTransform.right * ReadyOffset, EasingFunction.EaseOutCubic(0,1,t)));
                    CurrentTime += Time.deltaTime;
                }

                break;
        }
    }


    /// <summary>
    /// Update walks these states in the order SETTING, PAUSING, LAUNCHING, then back to SETTING.
    /// </summary>
    public enum ArrowLaunchState
    {
        PAUSING = 0, 
        SETTING = 1, 
        LAUNCHING = 2,
    }

    public SFX_Object SFX_OnLaunch;

    private int pikuCount = 0;
    private bool ShouldDisable;

    private void OnPikuEnter()
    {
        pikuCount++;
        // A fresh entry cancels a pending stop so firing carries on.
        ShouldDisable = false;
        enabled = true;
    }

    private void OnPikuExit()
    {
        pikuCount--;

        // Testing <= 0 rather than == 0 still schedules the stop if exits outnumber entries.
        if(pikuCount <= 0)
        {
            ShouldDisable = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.IsPiku())
        {
            OnPikuEnter();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.IsPiku())
        {
            OnPikuExit();
        }
    }
}

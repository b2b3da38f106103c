/*
 * Runs a one-time event at the forest music house. The villager offers a timing game: a red dot
 * and a yellow bar sweep across a gauge, and Piku kicks a klaxon when they overlap. Start reads
 * the saved "Forest_MusicHouse" flag and either hooks _LaunchDialogue into the villager's dialogue
 * or gives the villager its after-event line. _LaunchDialogue then drives everything frame by
 * frame. It raises the props, runs the gauge in a retry loop and retracts the props. On a win it
 * also plays the music, grants the flower hat, sets the flag and saves. EventsCoroutine does
 * nothing, so the sequence begins only when the villager is talked to.
 */
using System.Collections;
using Pikuniku;
using Pikuniku.Persistence;
using Rewired;
using UnityEngine;

public class Event_Forest_MusicHouse : Pikuniku.Event.EventScript
{
    public Piku piku;
    public Villager villager;

    public SimpleAudioSource sas_click;
    public SimpleAudioSource sas_music;

    [Space]

    public Transform pos_nearKlaxon;
    public Rigidbody2D rb_klaxon;
    public Transform transform_microphone;
    public Transform pos_nearComputer;
    public Transform pos_microphone_hide, pos_microphone_show;
    public Transform pos_klaxon_hide, pos_klaxon_show;
    public Transform transform_klaxonHorn;
    public Transform transform_trapLeft, transform_trapRight;
    public Transform pos_barHide, pos_barShow;
    public KickModule km_klaxon;
    public SFX_Object SFX_Horn;
    public SFX_Object SFX_Quack;

    [Space]

    public Transform transform_wrapperBar;
    public Transform transform_bar_redDot;
    public Transform transform_bar_yellowBar;

    public HatSO hat_flower;

    public AutoJuicer[] autoJuicer_boom;

    /// <summary>
    /// Trap angles are in degrees. The animations below treat 180 as hidden and
    /// rotation_trap_closed as shown, and the left trap always gets the negated angle so the two
    /// mirror each other.
    /// </summary>
    static float rotation_trap_open = 120f;
	static float rotation_trap_closed = 0f;

    /// <summary>
    /// Both the dot and the bar travel in local x between -3.25 and +3.25.
    /// </summary>
    static float bar_minMaxPos = 3.25f;
    /// <summary>
    /// This is the width of the hit zone centred on the bar, so a kick counts when the dot is
    /// within 0.6 of the bar's centre.
    /// </summary>
    static float bar_size = 1.2f;

    /// <summary>
    /// These are rates of the PingPong clock per second. At 5 the dot crosses the gauge in 0.2 s,
    /// and at 3.5 the bar takes about 0.29 s, so the two drift in and out of phase.
    /// </summary>
    public float speed_dot = 5f, speed_bar = 3.5f;

    private bool hasStartedMinigame = false;

    /// <summary>
    /// These are static and built once from string keys, so every instance shares them. dial_start
    /// and dial_fail are followed by reads of DialogueManager.S.LastChoice.
    /// </summary>
    static readonly dialogueSegment dial_start = new dialogueSegment( "villager_MusicHouse1" );

    static readonly dialogueSegment dial_ready = new dialogueSegment( "villager_MusicHouse3" );

    static readonly dialogueSegment dial_fail = new dialogueSegment( "villager_MusicHouse4_fail" );
    static readonly dialogueSegment dial_win = new dialogueSegment( "villager_MusicHouse4_win" );

    static readonly dialogueSegment dial_doneEditing = new dialogueSegment( "villager_MusicHouse6" );
    static readonly dialogueSegment dial_doneListening = new dialogueSegment( "villager_MusicHouse7" );

    static readonly dialogueSegment dial_afterEvent = new dialogueSegment( "villager_MusicHouseAfter" );

    static readonly dialogueSegment dial_GO = new dialogueSegment( "villager_MusicHouse4" );

    public override void Start()
    {
        base.Start();

        // A save without the key reads as false, so the event is offered.
        bool hasHappened = DataManager.Get( "Forest_MusicHouse", defaultValue: false );
        if( !hasHappened )
        {
            // Talking to the villager now runs _LaunchDialogue, which receives the NPC who spoke.
            villager.dialogueModule.customCoroutineDial = _LaunchDialogue;
            villager.canTalk = true;
        }
        else
        {
            villager.SetDialogues( dial_afterEvent );
            villager.canTalk = true;
        }

    }

    /// <summary>
    /// Returns at once, because the event is driven through the villager's dialogue hook instead.
    /// </summary>
    public override IEnumerator EventsCoroutine()
    {
        yield break;
    }

    IEnumerator _LaunchDialogue( NPC listener )
    {
        yield return villager._WaitForDialogue( dial_start, listener );

        // Choice 1 declines. Nothing has moved yet and the hook stays set, so talking again
        // restarts the offer.
        if( DialogueManager.S.LastChoice == 1 )
        {
            yield break;
        }

        // These walks are not awaited here. The props animate while the characters move, and
        // Piku's arrival is awaited further down.
        villager.WalkTo( pos_nearComputer, direction.none );

        piku.WalkTo( pos_nearKlaxon, direction.right );
        piku.LookIntenselyAt( transform_microphone );

        float trapAngle = 180f;

        //animate microphone and trap
        for( float t = 0f; t < 0.75f; t += Time.deltaTime )
        {
            // LerpUnclamped lets the spring ease overshoot the show position. The last frame stops
            // short of t = 0.75, so the final values are forced after the loop.
            transform_microphone.position = Vector3.LerpUnclamped( pos_microphone_hide.position, pos_microphone_show.position, EasingFunction.Spring( 0f, 1f, t / 0.75f ) );
            trapAngle = Mathf.LerpUnclamped( 180f, rotation_trap_closed, EasingFunction.EaseOutBounce( 0f, 1f, t / 0.75f ) );
            transform_trapLeft.localEulerAngles = Vector3.forward * -trapAngle;
            transform_trapRight.localEulerAngles = Vector3.forward * trapAngle;
            yield return null;
        }

        trapAngle = rotation_trap_closed;
        transform_trapLeft.localEulerAngles = transform_trapRight.localEulerAngles = Vector3.zero;
        transform_microphone.position = pos_microphone_show.position;

        // The klaxon only rises once Piku stands beside it.
        while( !piku.onTarget )
        {
            yield return null;
        }

        //klaxon
        piku.LookIntenselyAt( transform_klaxonHorn );

        for( float t = 0f; t < 0.35f; t += Time.deltaTime )
        {
            // The klaxon is moved through its Rigidbody2D position rather than its transform.
            rb_klaxon.position = Vector2.LerpUnclamped( pos_klaxon_hide.position, pos_klaxon_show.position, EasingFunction.EaseOutQuart( 0f, 1f, t / 0.35f ) );
            yield return null;
        }

        rb_klaxon.position = pos_klaxon_show.position;

        float hornAngle = 90;

        for( float t = 0f; t < 0.4f; t += Time.deltaTime )
        {
            // The horn drops from 90 to 45 degrees with a bounce over 0.4 s.
            hornAngle = Mathf.LerpUnclamped( 90f, 45f, EasingFunction.EaseOutBounce( 0f, 1f, t / 0.4f ) );
            transform_klaxonHorn.localEulerAngles = Vector3.forward * hornAngle;
            yield return null;
        }
        hornAngle = 45;
        transform_klaxonHorn.localEulerAngles = Vector3.forward * hornAngle;

        villager.WalkTo( pos_nearComputer, direction.left );

        Vector3 pos_dot = transform_bar_redDot.localPosition;
        Vector3 pos_bar = transform_bar_yellowBar.localPosition;

        pos_dot.x = bar_minMaxPos;
        pos_bar.x = -bar_minMaxPos;

        transform_bar_redDot.localPosition = pos_dot;
        transform_bar_yellowBar.localPosition = pos_bar;

        float timeDot = 0f;
        float timeBar = 0f;

        // The final start layout puts the dot at -3.25 and the bar at +3.25. That matches what the
        // sweep formulas give with both timers at 0, so nothing jumps when sweeping begins.
        pos_dot.x = -bar_minMaxPos;
        pos_bar.x = bar_minMaxPos;

        transform_bar_redDot.localPosition = pos_dot;
        transform_bar_yellowBar.localPosition = pos_bar;

        for( float t = 0f; t < 0.5f; t += Time.deltaTime )
        {
            transform_wrapperBar.position = Vector3.LerpUnclamped( pos_barHide.position, pos_barShow.position, EasingFunction.Spring( 0f, 1f, t / 0.5f ) );
            yield return null;
        }

        transform_wrapperBar.position = pos_barShow.position;

        // Input is only polled after the ready dialogue has finished.
        yield return villager._WaitForDialogue( dial_ready, piku );

        villager.LookIntenselyAt( piku );

        bool hasKicked = false;

        bool success = false;

        // Each pass is one attempt. It leaves on a hit, or on a miss when the player declines a
        // retry.
        while( !success )
        {
            while( !hasKicked )
            {
                // Action 3 of player 0 is polled every frame. A press breaks out before this
                // frame's movement, so the hit test uses the positions already on screen.
                if( PlayerManager.S.GetPlayer( 0 ).GetRewiredPlayer().GetButtonDown( 3 ) )
                {
                    hasKicked = true;
                    break;
                }

                timeDot += Time.deltaTime * speed_dot;
                timeBar += Time.deltaTime * speed_bar;

                // PingPong(t, 1) bounces 0→1→0. For example, timeDot = 1.3 gives 0.7, so the dot
                // is at -3.25 + 0.7 × 6.5 = 1.3. The dot starts left and the bar starts right.
                pos_dot.x = Mathf.Lerp( -bar_minMaxPos, bar_minMaxPos, Mathf.PingPong( timeDot, 1f ) );
                pos_bar.x = Mathf.Lerp( bar_minMaxPos, -bar_minMaxPos, Mathf.PingPong( timeBar, 1f ) );

                transform_bar_redDot.localPosition = pos_dot;
                transform_bar_yellowBar.localPosition = pos_bar;

                yield return null;
            }

            // Both edges are inclusive. With the bar at 1.0 the zone is 0.4 to 1.6, so a dot at
            // 1.3 hits and a dot at 1.7 misses.
            success = pos_dot.x <= ( pos_bar.x + bar_size * 0.5f ) && pos_dot.x >= ( pos_bar.x - bar_size * 0.5f );

            // The count is captured before the kick so the wait below ends only when the klaxon
            // actually registers a new kick. The sound therefore matches the impact.
            int kickCount = km_klaxon.kickedCount;
            piku.Kick( km_klaxon );

            while( km_klaxon.kickedCount <= kickCount )
            {
                yield return null;
            }

            if( !success )
            {
                GameManager.SoundSystem.PlayW_SFX( SFX_Quack, transform_klaxonHorn.position );
                piku.Act( expressionEnum.surprised, 0.5f );
                piku.FX_Shake( 0.075f, 0.075f, 0.5f );
            }
            else
            {
                GameManager.SoundSystem.PlayW_SFX( SFX_Horn, transform_klaxonHorn.position );
                villager.Jump( 1f, true );
                villager.Act( expressionEnum.surprised );

            }

            yield return Yields.WaitForASec;

            // The gauge hides after every attempt, hit or miss.
            for( float t = 0f; t < 0.5f; t += Time.deltaTime )
            {
                transform_wrapperBar.position = Vector3.LerpUnclamped( pos_barShow.position, pos_barHide.position, EasingFunction.Spring( 0f, 1f, t / 0.5f ) );
                yield return null;
            }

            transform_wrapperBar.position = pos_barHide.position;

            if( success )
            {
                break;
            }


            // Choice 0 retries. Any other choice leaves the loop with success still false, which
            // skips the reward but still runs the retraction and cleanup.
            yield return villager._WaitForDialogue( dial_fail, piku );
            if( DialogueManager.S.LastChoice == 0 )
            {
                //reset variables

                pos_dot = transform_bar_redDot.localPosition;
                pos_bar = transform_bar_yellowBar.localPosition;

                pos_dot.x = bar_minMaxPos;
                pos_bar.x = -bar_minMaxPos;

                transform_bar_redDot.localPosition = pos_dot;
                transform_bar_yellowBar.localPosition = pos_bar;

                // Zeroing the timers restarts the sweep from the same edges as the first attempt.
                timeDot = 0f;
                timeBar = 0f;

                pos_dot.x = -bar_minMaxPos;
                pos_bar.x = bar_minMaxPos;

                transform_bar_redDot.localPosition = pos_dot;
                transform_bar_yellowBar.localPosition = pos_bar;

                for( float t = 0f; t < 0.5f; t += Time.deltaTime )
                {
                    transform_wrapperBar.position = Vector3.LerpUnclamped( pos_barHide.position, pos_barShow.position, EasingFunction.Spring( 0f, 1f, t / 0.5f ) );
                    yield return null;
                }
                transform_wrapperBar.position = pos_barShow.position;


                success = false;
                // Clearing hasKicked lets the inner polling loop run again on the next pass.
                hasKicked = false;

                yield return villager._WaitForDialogue( dial_GO, piku );

                continue;
            }
            else
            {
                break;
            }

        }

        piku.LookIntenselyAt( transform_microphone );

        trapAngle = rotation_trap_closed;

        //animate microphone and trap
        for( float t = 0f; t < 0.75f; t += Time.deltaTime )
        {
            // The microphone, klaxon and horn retract together over 0.75 s with different eases.
            // The horn uses clamped Lerp, so it cannot overshoot 90.
            transform_microphone.position = Vector3.LerpUnclamped( pos_microphone_show.position, pos_microphone_hide.position, EasingFunction.EaseInQuad( 0f, 1f, t / 0.75f ) );

            rb_klaxon.position = Vector2.LerpUnclamped( pos_klaxon_show.position, pos_klaxon_hide.position, EasingFunction.EaseInSine( 0f, 1f, t / 0.75f ) );

            hornAngle = Mathf.Lerp( 45f, 90f, EasingFunction.EaseInQuart( 0f, 1f, t / 0.75f ) );
            transform_klaxonHorn.localEulerAngles = Vector3.forward * hornAngle;

            yield return null;
        }

        hornAngle = 90;
        transform_klaxonHorn.localEulerAngles = Vector3.forward * hornAngle;

        rb_klaxon.position = pos_klaxon_hide.position;
        transform_microphone.position = pos_microphone_hide.position;

        piku.LookIntenselyAt( transform_trapLeft );

        for( float t = 0f; t < 0.35f; t += Time.deltaTime )
        {
            // The traps bounce from closed (0) back to hidden (180) over 0.35 s.
            trapAngle = Mathf.LerpUnclamped( 0f, 180f, EasingFunction.EaseOutBounce( 0f, 1f, t / 0.35f ) );
            transform_trapLeft.localEulerAngles = Vector3.forward * -trapAngle;
            transform_trapRight.localEulerAngles = Vector3.forward * trapAngle;
            yield return null;
        }
        trapAngle = 180f;
        transform_trapLeft.localEulerAngles = Vector3.forward * -trapAngle;
        transform_trapRight.localEulerAngles = Vector3.forward * trapAngle;


        // The reward sequence runs only after a hit.
        if( success )
        {
            piku.LookIntenselyAt( villager );

            villager.Act( expressionEnum.none );
            yield return villager._WaitForDialogue( dial_win, piku, DialMove.Talker );

            villager.WalkTo( pos_nearComputer, direction.right );

            piku.BehaviorStart_Follow( villager );
            villager.LookStopIntense();

            // The clicks wait until the villager has reached the computer.
            while( !villager.onTarget )
            {
                yield return null;
            }

            villager.Dance( true, 144 );

            // Three clicks are spaced by the shared Yields waits before the villager stops
            // dancing.
            sas_click.Play();
            yield return Yields.WaitForASec;
            sas_click.Play();
            yield return Yields.WaitForAQuarterSec;
            sas_click.Play();
            yield return Yields.WaitForThreeThirdSec;

            villager.Dance( false, 144 );
            villager.Jump( 1f, true );
            villager.WalkTo( pos_nearComputer, direction.left );
            villager.LookIntenselyAt( piku );

            piku.Act( expressionEnum.surprised, 0.25f );

            yield return villager._WaitForDialogue( dial_doneEditing, piku );

            villager.Dab();
            sas_click.Play();
            yield return Yields.WaitForASemiSec;
            sas_music.Play();
            LevelSpecific.S.PikuCam.StartShake( 1f );
            villager.LookStopIntense();

            villager.Dance( true, 144 );
            piku.Act( expressionEnum.surprised, 0f );
            piku.LookStopIntense();

            piku.autoJuicer.Launch_ConstantShake( 0.075f, 0.075f );

            piku.Set_BodyHeight( 0.75f );

            // Starting at 0 makes the first boom fire on the first frame of the music.
            float nextBoom = 0f;

            // For as long as the music plays, every boom juicer shakes and shrinks to 0.75 scale.
            // This repeats at most once every 0.4 s and is checked once per frame.
            while( sas_music.isPlaying )
            {
                if( Time.time >= nextBoom )
                {
                    for( int b = 0; b < autoJuicer_boom.Length; b++ )
                    {
                        autoJuicer_boom[b].Launch_Shake( 0.15f, 0.15f, 0.2f, AutoJuicer.EasingTypes.CUBIC_OUT );
                        autoJuicer_boom[b].Launch_Scale( Vector3.one * 0.75f, 0.3f, AutoJuicer.EasingTypes.CUBIC_OUT );
                    }

                    nextBoom = Time.time + 0.4f;
                }

                yield return null;
            }

            // This undoes the camera shake and Piku's constant shake started when the music began.
            LevelSpecific.S.PikuCam.StopShake( false );

            piku.autoJuicer.Kill_ConstantShake();

            villager.Dance( false, 144 );
            villager.LookIntenselyAt( piku );

            yield return Yields.WaitForASec;

            yield return villager._WaitForDialogue( dial_doneListening, piku );

            // Restores the body height lowered to 0.75 for the music.
            piku.Reset_BodyHeight();

            // The flag is set only after the hat animation completes and is saved straight away,
            // so a later Start gives the villager the after-event line.
            yield return InventoryManager.S._AddHatWithAnimation( hat_flower, false );
            DataManager.Set( "Forest_MusicHouse", true );

            SlotManager.S.Save( LevelSpecific.S.Save_AtRuntime, true );
        }

        // This cleanup runs after both a win and a declined retry.
        villager.Act( expressionEnum.none );
        villager.BehaviorStart_Wander();

        // Only a win clears the hook. After declining, the villager still launches the event when
        // talked to again.
        if( success )
        {
            villager.dialogueModule.customCoroutineDial = null;
            villager.SetDialogues( dial_afterEvent );
        }
        villager.canTalk = true;
        piku.Act( expressionEnum.none );
        piku.PlayerInput();
        piku.LookStopIntense();
    }

    /// <summary>
    /// This wrapper and ResumeWorldMusic take no arguments and pass fixed values: 1.5 for stopping,
    /// 3 for resuming.
    /// </summary>
    public void KillWorldMusic()
    {
        LevelSpecific.S.StopWorldMusic( 1.5f );
    }

    public void ResumeWorldMusic()
    {
        LevelSpecific.S.ResumeWorldMusic( 3f );
    }
}

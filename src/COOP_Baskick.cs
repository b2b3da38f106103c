/*
 * Runs a two-player ball match as one coroutine. It raises both players on platforms, counts down,
 * gives them control, and waits until either score reaches 3. It then plays a win/lose ending and
 * lets player 0 choose between replaying this scene or going back to the title screen. Goal,
 * called by the basket triggers, raises the score field that the coroutine polls. Start subscribes
 * to the ball's kick event so that WhoKickedLast follows the last kicker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Random = UnityEngine.Random;
using Pikuniku.Event;

public class COOP_Baskick : EventScript
{
    /// <summary>
    /// Updated on every kick of ballKm through OnBallKicked.
    /// </summary>
    public NPC WhoKickedLast;
    public KickModule ballKm;
    public Rigidbody2D ballRb;
    public Collider2D ballCollider;

    /// <summary>
    /// x counts goals for trigger ID 0, with Player1 celebrating and the count shown on the left; y
    /// counts goals for any other ID. The values are floats, so RefreshScore casts them to int.
    /// </summary>
    public Vector2 score;
    public Piku Player1;
    public Piku Player2;
    public TextMeshPro ScoreText_Left;
    public TextMeshPro ScoreText_Right;

    public SFX_Object SFX_Goal;
    public SFX_Object SFX_LongWhistle;
    public SFX_Object SFX_ShortWhistle;

    public Rigidbody2D PlatformL;
    public Rigidbody2D PlatformR;

    //Parameters
    public Transform PlatformL_HidePosition;
    public Transform PlatformR_HidePosition;
    public Transform PlatformL_ShowPosition;
    public Transform PlatformR_ShowPosition;
    public Transform Avatar_Player1;
    public Transform Avatar_Player2;
    public float Avatar_GamePos = 7.5f;
    public float Avatar_EndPos = 6.0f;

    public TextMeshPro CountdownText;
    public AutoJuicer countdownAutoJuicer;
    public CamBounds camBounds;

    public AudioSource MusicAS;
    public Transform ballDefaultPos;

    public RumbleAsset Rumble_OnPoint;
    public float Rumble_OnPointDuration = 0.1f;

    public GameObject scoreWrapper;

    public Transform final_cloudWrapper;
    public Transform final_cloudTransform;
    public MeshRenderer final_cloudRenderer;
    public ParticleSystem final_cloudParticles;
    public Transform final_confettiWrapper;
    public ParticleSystem final_confettiParticles;

    Vector3 final_cloudPosition;
    Vector3 final_confettiPosition;
    public SFX_Object SFX_Elevator;
    public Canvas canvas_inputs;
    public SceneSO scene_titleScreen;
    public SceneSO scene_coopBaskick;
    public SFX_Object SFX_Countdown;
    public SFX_Object SFX_OnEnd;

    public override IEnumerator EventsCoroutine()
    {
        final_cloudPosition = final_cloudWrapper.position;
        final_confettiPosition = final_confettiWrapper.position;

        // Places each player one unit above its lowered platform and sticks them facing each
        // other, right and left.
        Player1.Teleport(PlatformL_HidePosition.position + Vector3.up, true, false);
        Player2.Teleport(PlatformR_HidePosition.position + Vector3.up, true, false);

        Player1.BehaviorStart_StickTo(direction.right);
        Player2.BehaviorStart_StickTo(direction.left);
        LevelSpecific.S.PikuCam.InstantBounds(camBounds);

        GameManager.SoundSystem.PlayW_SFX(SFX_Elevator);

        // Pushes both platforms up each physics step until both are within 0.05 of their show
        // heights. Speed is five times the remaining gap, capped at 2: a gap of 1.0 gives 2 and a
        // gap of 0.2 gives 1.0, so they ease in. The lower clamp of 0 means they never move down.
        while (!MathHelpers.Approximate(PlatformL.position.y, PlatformL_ShowPosition.position.y, 0.05f) || !MathHelpers.Approximate(PlatformR.position.y, PlatformR_ShowPosition.position.y, 0.05f))
        {
            PlatformL.velocity = Vector2.up * Mathf.Clamp((PlatformL_ShowPosition.position.y - PlatformL.position.y) * 5, 0, 2);
            PlatformR.velocity = Vector2.up * Mathf.Clamp((PlatformR_ShowPosition.position.y - PlatformR.position.y) * 5, 0, 2);

            yield return new WaitForFixedUpdate();
        }

        // Stops the platforms and snaps them to the exact show positions, removing the gap of up
        // to 0.05 left by the loop.
        PlatformL.velocity = PlatformR.velocity = Vector2.zero;

        PlatformL.MovePosition(PlatformL_ShowPosition.position);
        PlatformR.MovePosition(PlatformR_ShowPosition.position);

        yield return Yields.WaitForASemiSec;

        GameManager.SoundSystem.PlayW_SFX(SFX_Countdown);

        // Each number stays for one second with a scale pop; after "1" an extra half second passes
        // before the whistle.
        CountdownText.text = "3";
        CountdownText.enabled = true;
        countdownAutoJuicer.Launch_Scale(Vector3.one * 0.4f, 0.2f, AutoJuicer.EasingTypes.CUBIC_OUT);

        yield return Yields.WaitForASec;

        CountdownText.text = "2";
        countdownAutoJuicer.Launch_Scale(Vector3.one * 0.4f, 0.2f, AutoJuicer.EasingTypes.CUBIC_OUT);

        yield return Yields.WaitForASec;

        CountdownText.text = "1";
        countdownAutoJuicer.Launch_Scale(Vector3.one * 0.4f, 0.2f, AutoJuicer.EasingTypes.CUBIC_OUT);

        yield return Yields.WaitForASec;

        yield return Yields.WaitForASemiSec;

        GameManager.SoundSystem.PlayW_SFX(SFX_LongWhistle);
        MusicAS.Play();

        // Resets forced facing to the default direction value, then gives both players input along
        // with the whistle and the music.
        Player1.forceOrientation = Player2.forceOrientation = default(direction);
        Player1.PlayerInput();
        Player2.PlayerInput();

        CountdownText.text = "GO!";
        countdownAutoJuicer.Launch_Scale(Vector3.one * 0.4f, 0.2f, AutoJuicer.EasingTypes.CUBIC_OUT);

        yield return Yields.WaitForASec;
        CountdownText.enabled = false;

        scoreWrapper.SetActive(true);
        // Polls once per frame; only Goal changes the scores. The loop ends as soon as either
        // component equals exactly 3.
        while (score.x != 3 && score.y != 3)
            yield return null;

        GameManager.SoundSystem.PlayW_SFX(SFX_LongWhistle);
        MusicAS.Stop();

        Player1.CustomBehavior(null);
        Player2.CustomBehavior(null);

        // Ending sequence
        yield return Yields.WaitForASec;
            
        yield return Yields.WaitForASec;

        GameManager.SoundSystem.PlayW_SFX(SFX_OnEnd);

        Player1.Dance(true);
        Player2.Dance(true);

        // Player1 wins if score.x reached 3, otherwise Player2 did. The cloud goes over the loser
        // and the confetti over the winner, and only the cached x changes.
        if(score.x == 3)
        {
            Player2.Act(expressionEnum.sad);
            final_cloudPosition.x = Player2.bodyRb.position.x;
            Player1.Act(expressionEnum.happy);
            final_confettiPosition.x = Player1.bodyRb.position.x;
        }
        else
        {
            Player2.Act(expressionEnum.happy);
            final_cloudPosition.x = Player1.bodyRb.position.x;
            Player1.Act(expressionEnum.sad);
            final_confettiPosition.x = Player2.bodyRb.position.x;
        }
        final_cloudWrapper.position = final_cloudPosition;
        final_confettiWrapper.position = final_confettiPosition;

        final_cloudTransform.localScale = Vector3.zero;
        final_cloudRenderer.enabled = true;
        final_confettiParticles.Play();
        // Grows the cloud over 0.3 seconds on a spring curve, and LerpUnclamped keeps any
        // overshoot past full size. The loop can stop short of t = 0.3, so the scale is then set
        // to exactly one.
        for (float t = 0.0f; t < 0.3f; t += Time.deltaTime)
        {
            final_cloudTransform.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.Spring(0.0f, 1.0f, t / 0.3f));
            yield return null;
        }
        
        final_cloudTransform.localScale = Vector3.one;
        final_cloudParticles.Play();

        yield return Yields.WaitFor4Secs;

        canvas_inputs.enabled = true;

        // -1 means no choice yet. Only player 0 decides, and frames during a pause or a scene
        // transition are skipped. Button 36 gives 0, which replays this scene; button 37 gives 1,
        // which goes to the title screen.
        int inputSelect = -1;
        while (inputSelect == -1)
        {
            if (GameManager.isPausing || TransitionModule.S.isPlaying)
            {
                yield return null;
                continue;
            }

            if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(36))
                inputSelect = 0;
            else if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(37))
                inputSelect = 1;

            yield return null;
        }

        canvas_inputs.enabled = false;

        if(inputSelect == 0)
        {
            TransitionModule.S.SceneTransition_Smooth(scene_coopBaskick.SceneName, false, 1.3f);
        }
        else
        {
            TransitionModule.S.SceneTransition_Smooth(scene_titleScreen.SceneName, false, 1.3f);
        }
    }

    public override void Start()
    {
        base.Start();
        ballKm.Event_Kicked += OnBallKicked;
    }

    private void OnBallKicked(NPC npc, Vector2 position, Vector2 direction)
    {
        WhoKickedLast = npc;
    }

    /// <summary>
    /// ID 0 scores for x, making Player1 happy and Player2 surprised; any other ID scores for y
    /// with the roles swapped. Both players shake, the text refreshes, and the whistle, camera
    /// shake and rumble on both controllers follow.
    /// </summary>
    public void Goal(int ID)
    {
        if (ID == 0)
        {
            score.x = score.x + 1;
            Player2.Act(expressionEnum.surprised, 1.0f, false);
            Player2.FX_Shake(0.1f, 0.1f, 0.35f);
            Player1.Act(expressionEnum.happy, 1.0f, false);
            Player1.FX_Shake(0.1f, 0.1f, 0.35f);
        }
        else
        {
            score.y = score.y + 1;
            Player2.Act(expressionEnum.happy, 1.0f, false);
            Player2.FX_Shake(0.1f, 0.1f, 0.35f);
            Player1.Act(expressionEnum.surprised, 1.0f, false);
            Player1.FX_Shake(0.1f, 0.1f, 0.35f);
        }
        RefreshScore();
        GameManager.SoundSystem.PlayW_SFX(SFX_ShortWhistle);
        LevelSpecific.S.PikuCam.Shake(0.75f, 2.0f);
        // SFX_Goal may be left unset; the whistle plays either way.
        if(SFX_Goal)
            GameManager.SoundSystem.PlayW_SFX(SFX_Goal);

        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(Rumble_OnPoint, Rumble_OnPointDuration);
        PlayerManager.S.GetPlayer(1).Vibrate_OneShot(Rumble_OnPoint, Rumble_OnPointDuration);
    }

    public void RefreshScore()
    {
        ScoreText_Left.text = ((int)score.x).ToString();
        ScoreText_Right.text = ((int)score.y).ToString();
    }

    public void ResetScore()
    {
        score = Vector2.zero;
        RefreshScore();
    }
}

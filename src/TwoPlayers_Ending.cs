/*
 * Runs the two-player level's ending as one coroutine. It freezes both players onto the boat,
 * opens the sail and sends the boat sailing off screen. It then shows the elapsed level time and
 * waits for player one to choose the next scene or the title. From Start, event handlers count
 * kicks, and either player reaching 50 kicks grants the co-op kick achievement once. _PlayEnd must
 * be started from elsewhere; it starts _BoatGo itself, and both read the players, camera and start
 * time held by LevelSpecific.S.
 */
using EasyRoads3Dv3;
using Pikuniku.Achievements;
using Pikuniku.SplitCamera;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

public class TwoPlayers_Ending : MonoBehaviour
{
    /// <summary>
    /// Set true when the ending starts and never reset in this class; shown read-only in the
    /// inspector.
    /// </summary>
    [ReadOnly]
    public bool isPlaying;

    public TwoPlayers_Boat Boat;
    public CamBounds camBounds;
    public Fireworks fireworks;
    public SceneSO nextScene;
    public SceneSO titleScene;
    public RectTransform rectCompleted;
    public RectTransform rectTiming;
    public TextMeshProUGUI textTiming;
    public GameObject PromptWrapper;
    public Collider2D shallNotPass;
    public GameObject go_2PlayersAnimation;
    public MeshRenderer shadowRenderer;

    [Space]
    [Header("Audio")]
    public SFX_Object SFX_Victory;
    public SFX_Object SFX_SailOpen;

    StringBuilder timerString = new StringBuilder();

    /// <summary>
    /// Kicks are tallied per player, not combined, so the achievement needs 50 kicks by one player.
    /// </summary>
    int pikuKick;
    int nikuKick;

    private void Start()
    {
        LevelSpecific.S.Piku.kickModule.Event_Kicked += OnKicked_Piku;
        LevelSpecific.S.Niku.kickModule.Event_Kicked += OnKicked_Niku;
    }

    /// <summary>
    /// On the 50th kick both handlers are unsubscribed before the achievement call, so it is
    /// reported once even if the other player later passes 50.
    /// </summary>
    private void OnKicked_Piku(NPC npc, Vector2 point, Vector2 direction)
    {
        pikuKick++;
        if (pikuKick < 50)
            return;

        LevelSpecific.S.Piku.kickModule.Event_Kicked -= OnKicked_Piku;
        LevelSpecific.S.Niku.kickModule.Event_Kicked -= OnKicked_Niku;

        AchievementManager.S.Coop_KickCount(true);
    }
    private void OnKicked_Niku(NPC npc, Vector2 point, Vector2 direction)
    {
        nikuKick++;
        if (nikuKick < 50)
            return;

        LevelSpecific.S.Piku.kickModule.Event_Kicked -= OnKicked_Piku;
        LevelSpecific.S.Niku.kickModule.Event_Kicked -= OnKicked_Niku;

        AchievementManager.S.Coop_KickCount(true);
    }

    public IEnumerator _PlayEnd()
    {
        // Elapsed level time is split into minutes, whole seconds and hundredths; for 125.678 s
        // this gives 2, 5 and 67.
        var finalTime = Time.time - LevelSpecific.S.timeOnStart;
        var minutes = Mathf.FloorToInt(finalTime / 60f);
        var seconds = Mathf.FloorToInt(finalTime - minutes * 60);
        var cents = Mathf.FloorToInt((finalTime - minutes * 60 - seconds) * 100f);
        isPlaying = true;

        fireworks.Play();

        // Make them have a static-y animation
        LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.right);
        LevelSpecific.S.Niku.BehaviorStart_StickTo(direction.right);

        // Active Roll
        if (!LevelSpecific.S.Piku.isRolling)
            LevelSpecific.S.Piku.SwitchRoll(true);
        if (!LevelSpecific.S.Niku.isRolling)
            LevelSpecific.S.Niku.SwitchRoll(true);

        // Make them stand in the boat
        var boatTransform = Boat.boatTransform;

        var transQuimIsHere = LevelSpecific.S.Piku.transform;
        var transNigelIsHere = LevelSpecific.S.Niku.transform;

        // Parenting both players to the boat transform makes them travel with it once their bodies
        // stop simulating further down.
        transNigelIsHere.parent = boatTransform;
        transQuimIsHere.parent = boatTransform;

        // Make rigidbody static
        var nikuBodyRb = LevelSpecific.S.Niku.bodyRb;
        var pikuBodyRb = LevelSpecific.S.Piku.bodyRb;

        // Zeroing velocity stops leftover motion while the bodies still simulate during the sail
        // animation.
        nikuBodyRb.velocity = pikuBodyRb.velocity = Vector2.zero;

        // Disable WorldMusic and play Victory Audio
        GameManager.SoundSystem.WorldMusic.Pause(1f);
        GameManager.SoundSystem.PlayW_SFX(SFX_Victory);

        // Open Sail
        var sailOnStart = new Vector3(0f, 1f, 1f);
        var sailOnEnd = new Vector3(-1f, 1f, 1f);

        GameManager.SoundSystem.PlayW_SFX(SFX_SailOpen, Boat.sailTransform.position);

        // Sail X scale eases from 0 to -1 over about one second; EaseOutBack overshoots past -1
        // before settling, and the assignment after the loop snaps to the exact end value because
        // the loop stops short of t = 1.
        for (float t = 0; t < 1f; t += Time.deltaTime)
        {
            Boat.sailTransform.localScale = Vector3.LerpUnclamped(sailOnStart, sailOnEnd, EasingFunction.EaseOutBack(0, 1, t / 1f));
            yield return null;
        }

        Boat.sailTransform.localScale = sailOnEnd;

        yield return Yields.WaitForASemiSec;

        // Deactivate Rigidbody
        nikuBodyRb.isKinematic = pikuBodyRb.isKinematic = true;
        // Turning simulation off after the wait leaves both bodies inert, so only the parent boat
        // moves them.
        nikuBodyRb.simulated = pikuBodyRb.simulated = false;

        // Register CamBounds
        LevelSpecific.S.PikuCam.shouldFollow = false;
        // The camera stops following the players and is held by camBounds while the boat leaves.
        LevelSpecific.S.PikuCam.RegisterCamBounds(camBounds);

        // Go
        StartCoroutine(_BoatGo());

        // Open up Shall Not Pass
        if (shallNotPass != null)
            shallNotPass.enabled = false;

        yield return Yields.WaitForASec;

        // The builder is reused, so its length is reset first; seconds and hundredths are padded
        // to two digits, so 2 min 5.07 s reads 2'05"07.
        timerString.Length = 0;
        timerString.Append(" ");
        timerString.Append(minutes.ToString());
        timerString.Append("'");
        timerString.Append(seconds.ToString("D2"));
        timerString.Append('"');
        timerString.Append(cents.ToString("D2"));

        textTiming.SetText(timerString.ToString());

        // Animate up UI
        var completeScaleOnStart = rectCompleted.localScale;
        var timerScaleOnStart = rectTiming.localScale;

        // The completed banner scales with an elastic ease over one second, then the timer eases
        // in over half a second; both start from their current scale and end at one.
        for (float t = 0; t < 1f; t += Time.deltaTime)
        {
            rectCompleted.localScale = Vector3.LerpUnclamped(completeScaleOnStart, Vector3.one, EasingFunction.EaseOutElastic(0, 1, t));
            yield return null;
        }

        for (float t = 0; t < 0.5f; t += Time.deltaTime)
        {
            rectTiming.localScale = Vector3.LerpUnclamped(timerScaleOnStart, Vector3.one, EasingFunction.EaseOutQuad(0, 1, t / 0.5f));
            yield return null;
        }

        // Achievement: Finish 2-Players in less than 3 minutes
        if (minutes < 3)
            AchievementManager.S.Coop_FinishQuickly(true);

        yield return Yields.WaitForASec;

        // Wait for jump to next scene
        PromptWrapper.SetActive(true);

        // 0 : Waiting
        // 1 : Next
        // 2 : Title
        int nextAction = 0;
        // Polls once per frame and ignores input while the game is paused or a transition is
        // running; Rewired action 36 on player 0 picks the next scene and 37 the title, and if
        // both go down on the same frame 36 wins.
        while (nextAction == 0)
        {
            if (GameManager.isPausing || TransitionModule.S.isPlaying)
            {
                yield return null;
            }
            else
            {
                if (GameManager.players(0).GetButtonDown(36))
                    nextAction = 1;

                else if (GameManager.players(0).GetButtonDown(37))
                    nextAction = 2;

                yield return null;
            }
        }

        PromptWrapper.SetActive(false);
        fireworks.Stop();

        // The circle close starts before go_2PlayersAnimation is shown.
        TransitionModule.S.Close(1.3f, TransitionModule.S.TFX_Circle);

        // Wait until 2Players animation has faded away
        go_2PlayersAnimation.SetActive(true);

        // The scene change waits, polling each frame, until shadowRenderer has been disabled.
        while (shadowRenderer.enabled)
            yield return null;

        // Both choices use the same transition type and duration and differ only in the target
        // scene.
        if (nextAction == 1)
        {
            TransitionModule.S.SceneTransition_Smooth(nextScene.SceneName, true, TransitionType.PRETTY_LITTLE_CIRCLES, 1.3f);
        }
        else if (nextAction == 2)
        {
            TransitionModule.S.SceneTransition_Smooth(titleScene.SceneName, true, TransitionType.PRETTY_LITTLE_CIRCLES, 1.3f);
        }

    }

    /// <summary>
    /// Pushes the boat right every physics step until its renderer is no longer visible to any
    /// camera; then the coroutine ends and the force stops.
    /// </summary>
    public IEnumerator _BoatGo()
    {
        // Make Camera not follow
        SplitCamera.S.PikuCamera1.shouldFollow = SplitCamera.S.PikuCamera2.shouldFollow = false;

        while (Boat.boatRenderer.isVisible)
        {
            Boat.boatRb.AddForce(Vector2.right * Boat.boatForce * Time.fixedDeltaTime);
            yield return Yields.WaitForFixedUpdate;
        }
    }
}

/*
 * Runs a dance battle as one coroutine that loops once per attempt. Each pass sets the opponent's
 * accuracy from the retry count, pops a frog out of a hole for a line of dialogue, starts the
 * rhythm game and waits for it to end. It then counts up the opponent's score and the player's
 * score with ticks, rumble and orchestral hits. A strictly higher player score shows the success
 * window and ends the loop; otherwise the fail window offers retry, which resets the visuals and
 * loops, or leave. Either exit goes to the forest scene.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using Pikuniku.Rumble;
using Pikuniku.Achievements;

public class Forest_DanceBattleManager : MonoBehaviour
{
    /// <summary>
    /// The coroutine sets opponentAccuracy on this before StartMusic, polls isPlaying to learn when
    /// the song is over, and reads GetFinalScore afterwards.
    /// </summary>
    public RhythmGameManager rhythmGameManager;
    public GameObject Window_Instructions;
    /// <summary>
    /// Success and fail windows are shown only while waiting for the player's input after a result,
    /// and are hidden again before moving on.
    /// </summary>
    public GameObject Window_Success;
    public GameObject Window_Fail;

    [Space]
    public Rigidbody2D frog_rb;
    public dialogueModule frog_dm;
    /// <summary>
    /// The frog's rigidbody is tweened between these two points: out of the hole for the
    /// instructions, back in before the song.
    /// </summary>
    public Transform pos_frog_hidden;
    public Transform pos_frog_show;

    public Transform transform_hole;
    public SceneSO Scene_Forest;

    // Score
    public Transform scoreWrapper;
    public Transform pos_scoreShow;
    public TextMeshPro score_opponent;
    public TextMeshPro score_player;
    public AutoJuicer autoJuicer_scorePlayer;
    public AutoJuicer autoJuicer_scoreOpponent;
    /// <summary>
    /// Format pattern for TextMeshPro SetText with one int argument, so 64 is shown as 64%.
    /// </summary>
    const string scoreWithPercent = "{0}%";
    public MeshRenderer meshRenderer_lights_Piku;
    public MeshRenderer meshRenderer_lights_Robot;
    public RumbleAsset rumble_scoreCalculation;
    public SFX_Object SFX_OnSuccess;
    public SFX_Object SFX_Orch1;
    public SFX_Object SFX_Orch2;
    public SFX_Object SFX_Orch3;
    public AudioSource as_tick;

    #region Frog dialogues
    static readonly dialogueSegment[] dial_instructions = new dialogueSegment[]
    {
        new dialogueSegment("danceBattleInstructions", dialogueType.SceneSpecific),
        new dialogueSegment("danceBattleInstructions_60", dialogueType.SceneSpecific),
        new dialogueSegment("danceBattleInstructions_55", dialogueType.SceneSpecific)
    };

    /// <summary>
    /// Only this line is launched before each attempt, on retries as well.
    /// </summary>
    static readonly dialogueSegment dial_instructions_noScore = new dialogueSegment("danceBattleInstructions_noScore", dialogueType.SceneSpecific);
    #endregion

    // ==================================================
    int retries = 0;
    /// <summary>
    /// Entry point that starts the battle coroutine. retries is kept on the instance, so lowered
    /// targets from earlier failures carry into later attempts.
    /// </summary>
    public void Launch()
    {
        StartCoroutine(_LaunchEvent());
    }

    IEnumerator _LaunchEvent()
    {
        // Nothing animates until any running scene transition has finished.
        while (TransitionModule.S.isPlaying)
        {
            yield return null;
        }

        bool isDone = false;

        // One pass per attempt; isDone is set only on a win or when the player chooses leave.
        while (!isDone)
        {

            // The target drops with failures: 65 for retries 0 and 1, 60 for 2 and 3, 55 from 4
            // on. opponentAccuracy is then set one point below it, for example (65 - 1) * 0.01 =
            // 0.64.
            int topScore = 65;

            if (retries >= 4)
            {
                topScore = 55;
            }
            else if (retries >= 2)
            {
                topScore = 60;
            }


            /* ===========================================
             *      PREPARATION
             * 
             ==========================================*/
            rhythmGameManager.opponentAccuracy = (topScore - 1.0f) * 0.01f;

            // Each of these four 0.4 s tweens stops with i / 0.4 still under 1, so the line after
            // each loop snaps to the exact end value. The order is: hole grows, frog springs out,
            // dialogue, frog springs back, hole shrinks.
            for (float i = 0; i < 0.4f; i += Time.deltaTime)
            {
                transform_hole.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0, 1, i / 0.4f));
                yield return null;
            }
            transform_hole.localScale = Vector3.one;
            for (float i = 0; i < 0.4f; i += Time.deltaTime)
            {
                frog_rb.position = Vector2.LerpUnclamped(pos_frog_hidden.position, pos_frog_show.position, EasingFunction.Spring(0, 1, i / 0.4f));
                yield return null;
            }
            frog_rb.position = pos_frog_show.position;

            DialogueManager.S.LaunchDialogue(dial_instructions_noScore, frog_dm);

            // The song never starts while the frog is still talking.
            while (GameManager.dialogueIsPlaying)
            {
                yield return null;
            }

            for (float i = 0; i < 0.4f; i += Time.deltaTime)
            {
                frog_rb.position = Vector2.LerpUnclamped(pos_frog_show.position, pos_frog_hidden.position, EasingFunction.Spring(0, 1, i / 0.4f));
                yield return null;
            }
            frog_rb.position = pos_frog_hidden.position;

            for (float i = 0; i < 0.4f; i += Time.deltaTime)
            {
                transform_hole.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.zero, EasingFunction.EaseOutBack(0, 1, i / 0.4f));
                yield return null;
            }
            transform_hole.localScale = Vector3.zero;

            /* ===========================================
             *        LAUNCH MINIGAME
             * 
             ==========================================*/
            rhythmGameManager.StartMusic();

            // StartMusic hands control to the rhythm game; this coroutine resumes only once
            // isPlaying turns false.
            while (rhythmGameManager.isPlaying)
            {
                yield return null;
            }

            /* ===========================================
             *       SCORE CALCULATIUON
             * 
             ==========================================*/

            int FullScore_Opponent = Mathf.FloorToInt(rhythmGameManager.opponentAccuracy * 100);
            // The opponent's score is the accuracy times 100, floored. The player's score is
            // capped at 100 here and clamped to 0..100 again before its count-up.
            int FullScore_Player = rhythmGameManager.GetFinalScore();

            if (FullScore_Player > 100)
            {
                FullScore_Player = 100;
            }

            Vector3 score_startPos = Vector3.one;
            // The score panel starts at the top edge of the camera rect, keeping the x and z of
            // pos_scoreShow, and springs down to that point over 0.6 s.
            score_startPos.x = pos_scoreShow.position.x; score_startPos.y = LevelSpecific.S.PikuCam.camRect.max.y; score_startPos.z = pos_scoreShow.position.z;

            scoreWrapper.position = score_startPos;
            // Both texts are cleared so no number shows while the panel drops in.
            score_player.text = score_opponent.text = string.Empty;

            for (float i = 0.0f; i < 0.6f; i += Time.deltaTime)
            {
                scoreWrapper.position = Vector3.LerpUnclamped(score_startPos, pos_scoreShow.position, EasingFunction.Spring(0, 1, i / 0.6f));
                yield return null;
            }
            scoreWrapper.position = pos_scoreShow.position;

            yield return Yields.WaitForASemiSec;

            score_opponent.enabled = score_player.enabled = true;

            // The count-up aims one below the final value; the last point is added at once
            // afterwards, with a sound and a scale pop. A final score of 0 counts toward 0, not
            // -1.
            int finalLerpedScore_Opponent = FullScore_Opponent - 1;
            if (finalLerpedScore_Opponent < 0)
            {
                finalLerpedScore_Opponent = 0;
            }

            // This looping rumble runs through the count-up and is stopped after the
            // quarter-second pause that follows it.
            RumbleInstance RI_Score = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_scoreCalculation);

            float nextTick = 0.0f;
            // Over one second the shown value eases out toward the target, rounded up. A tick
            // plays whenever eased progress passes nextTick, which then moves 0.05 ahead, so ticks
            // come quickly at first and thin out, about twenty at most.
            for (float i = 0; i < 1.0f; i += Time.deltaTime)
            {
                float lerp = EasingFunction.EaseOutQuad(0, 1, i / 1.0f);

                int tmpScore = Mathf.CeilToInt(Mathf.Lerp(0, finalLerpedScore_Opponent, lerp));
                score_opponent.SetText(scoreWithPercent, tmpScore);

                if (lerp > nextTick)
                {
                    as_tick.time = 0.0f;
                    as_tick.Play();
                    nextTick = lerp + 0.05f;
                }

                yield return null;
            }

            yield return Yields.WaitForAQuarterSec;

            RI_Score.Stop();

            // Setting to final value
            GameManager.SoundSystem.PlayW_SFX(SFX_Orch1, 0.5f);
            as_tick.time = 0.0f;
            as_tick.Play();

            // Snaps to the real value together with the first orchestral hit and a scale pop of
            // 0.3.
            score_opponent.SetText(scoreWithPercent, FullScore_Opponent);
            autoJuicer_scoreOpponent.Launch_Scale(Vector2.one * 0.3f, 0.75f, AutoJuicer.EasingTypes.CUBIC_OUT);

            yield return Yields.WaitForThreeThirdSec;

            score_player.enabled = true;

            if (FullScore_Player < 0.999f || float.IsNaN(FullScore_Player))
            {
                FullScore_Player = 0;
            }
            else if (FullScore_Player > 100)
            {
                FullScore_Player = 100;
            }

            int finalLerpedScore_Player = FullScore_Player - 1;
            if (finalLerpedScore_Player < 0)
            {
                finalLerpedScore_Player = 0;
            }

            nextTick = 0.0f;
            RI_Score = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_scoreCalculation);
            for (float i = 0; i < 1.0f; i += Time.deltaTime)
            {
                int tmpScore = 0;

                // With a score of 0, easing and ticks are skipped: the text stays at 0% for the
                // whole second while the rumble still runs.
                if (FullScore_Player > 0)
                {
                    float lerp = EasingFunction.EaseOutQuad(0, 1, i / 1.0f);
                    tmpScore = Mathf.CeilToInt(Mathf.Lerp(0, finalLerpedScore_Player, lerp));

                    if (lerp > nextTick)
                    {
                        nextTick = lerp + 0.05f;
                        as_tick.time = 0.0f;
                        as_tick.Play();
                    }
                }

                score_player.SetText(scoreWithPercent, tmpScore);
                yield return null;
            }

            yield return Yields.WaitForAQuarterSec;

            as_tick.time = 0.0f;
            as_tick.Play();
            RI_Score.Stop();

            GameManager.SoundSystem.PlayW_SFX(SFX_Orch2, 0.5f);

            // Same snap for the player: the true value, the second orchestral hit and a scale pop.
            score_player.SetText(scoreWithPercent, FullScore_Player);
            autoJuicer_scorePlayer.Launch_Scale(Vector2.one * 0.3f, 0.75f, AutoJuicer.EasingTypes.CUBIC_OUT);

            yield return Yields.WaitForASec;


            /* ===========================================
             *       SCORE CHECK
             * 
             ==========================================*/
            yield return Yields.WaitForASemiSec;
            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_scoreCalculation, 0.2f);

            GameManager.SoundSystem.PlayW_SFX(SFX_Orch3, 0.5f);

            // The player has to beat the opponent strictly, so 64 against 64 is a loss. Lights on
            // the winner's side are switched on.
            if ((int)FullScore_Player > FullScore_Opponent)
            {
                rhythmGameManager.LaunchWIN_Player();
                meshRenderer_lights_Piku.enabled = true;
                GameManager.SoundSystem.PlayW_SFX(SFX_OnSuccess);
            }
            else
            {
                rhythmGameManager.LaunchLOOSE_Player();
                meshRenderer_lights_Robot.enabled = true;
            }

            yield return Yields.WaitForThreeThirdSec;

            /* ===========================================
             *             SUCCESS / FAIL
             * 
             ==========================================*/
            if ((int)FullScore_Player > FullScore_Opponent)
            {
                // A win ends the loop once the window is closed. Because the score is capped, only
                // exactly 100 unlocks the achievement.
                isDone = true;

                Window_Success.SetActive(true);

                if (FullScore_Player >= 100)
                {
                    AchievementManager.S.SetDancingMachine();
                }

                // The story segment is advanced before the window waits for input.
                MainStory_Manager.S.CurrentSegment = 20;

                // The success window stays up until action 36 is pressed by player 0.
                while (!PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(36))
                {
                    yield return null;
                }
                Window_Success.SetActive(false);
            }
            else
            {
                // retries is counted before the choice is made, so a retry already uses the
                // lowered target.
                retries++;

                Window_Fail.SetActive(true);

                // 0: Retry | 1: Leave
                int GotInput = -1;
                // Polled every frame: action 36 means retry and is chosen if both actions are
                // pressed on the same frame; action 37 means leave.
                while (GotInput == -1)
                {
                    if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(36))
                    {
                        GotInput = 0;
                    }
                    else if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(37))
                    {
                        GotInput = 1;
                    }

                    yield return null;
                }

                Window_Fail.SetActive(false);

                isDone = GotInput == 1;

                if (!isDone)
                {
                    // On retry, both sets of lights and both score texts are hidden, both dancers
                    // get animation trigger 2, and the score panel eases to 5 units above the
                    // camera's top edge.
                    meshRenderer_lights_Robot.enabled = meshRenderer_lights_Piku.enabled = score_opponent.enabled = score_player.enabled = false;

                    rhythmGameManager.TriggerAnimationForOpponent(2);
                    rhythmGameManager.TriggerAnimation(2);
                    Vector3 score_endPos = Vector3.one;
                    score_endPos.x = pos_scoreShow.position.x; score_endPos.y = LevelSpecific.S.PikuCam.camRect.max.y + 5; score_endPos.z = pos_scoreShow.position.z;

                    scoreWrapper.position = score_endPos;

                    for (float i = 0.0f; i < 0.6f; i += Time.deltaTime)
                    {
                        scoreWrapper.position = Vector3.LerpUnclamped(pos_scoreShow.position, score_endPos, EasingFunction.EaseInSine(0, 1, i / 0.6f));
                        yield return null;
                    }
                    scoreWrapper.position = score_endPos;

                    yield return Yields.WaitForASec;
                }
            }

            yield return null;
        }

        // Reached after a win or after the player chooses leave.
        TransitionModule.S.SceneTransition_Smooth(Scene_Forest.SceneName);
    }
}

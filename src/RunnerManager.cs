/*
 * Runs a scripted chase. EventsCoroutine places a follower object behind piku and, each physics
 * step, moves it right at speed while keeping it no more than maxDistance behind. The loop ends
 * either when piku enters trigger_end or when the follower's catch point, follower x plus
 * targetOffset.x, reaches piku. A catch plays a pull-in animation, counts the attempt in saved
 * data and shows a game-over panel whose input restarts the scene or goes to the bunker scene.
 * Reaching the end instead plays a finale that swaps in the destroyed robot, starts a story
 * segment and moves to the bunker scene.
 */
using System.Collections;
using UnityEngine;
using Pikuniku.Event;
using Pikuniku.Persistence;

public class RunnerManager : EventScript
{
    public float speed;
    public float maxDistance;

    public Transform follower;

    public Piku piku;

    Vector3 CurrentPosition;

    public Vector2 targetOffset;

    public PikuCamera pikuCam;

    /// <summary>
    /// Set by CatchTarget, which also switches the follower to HAS_KILLED.
    /// </summary>
    public bool targetCatched = false;

    public Transform target_startPosition;

    public WeatherManager weatherManager;

    public dialogueSO dialSheet;

    public Transform MouthTarget;

    Color color_thunderBolt = Color.white;

    const string Instruction_Description = "robotBossInstructions";
    const string Instruction_Title = "robotBossTitle";

    // Scenes
    public SceneSO Scene_Bunker;

    // End

    public EventTrigger trigger_end;

    public Transform Pos_EndPosition;
    public Transform Pos_RobotEndPosition;

    public KickModule km_button;

    public Villager villager1;
    public Villager villager2;
    public Villager villager3;

    public Material material_OK;

    public MeshRenderer renderer_zapperPanel;

    public MeshRenderer renderer_firstBolt;
    public MeshRenderer renderer_secondBolt;
    Material material_ThunderBolt;

    public Transform transform_zapperPole;

    public GameObject wrapper_giantRobot;
    public GameObject wrapper_destroyedRobot;

    public ParticleSystem particles_explosion;

    [Header("GameOver screen")]
    public GameObject gameover_wrapper;
    public UnityEngine.UI.Image background;
    public RectTransform rectTransform_gameOver;
    public GameObject gameover_wrapper_inputs;
    public LoopingAudioSource as_loopRobot;
    public LoopingAudioSource as_loopFlying;

    public SFX_Object SFX_Explosion;
    public SFX_Object SFX_SuckUpPiku;

    public SFX_Object SFX_LaserLoad;
    public SFX_Object SFX_LaserShoot;

    public RumbleAsset rumble_explosion;
    public RumbleAsset rumble_suckedUp;

    public SFX_Object SFX_UI_Confirm;
    public SFX_Object SFX_UI_Back;

    /// <summary>
    /// Seconds over which the opening camera pan fades the CamBounds_Ending influence from 1 to 0.
    /// </summary>
    float startPan_Duration = 5f;

    enum FollowerState
    {
        FOLLOWING,
        HAS_KILLED
    }

    /// <summary>
    /// Starts as FOLLOWING, the enum's first value. Only CatchTarget sets HAS_KILLED.
    /// </summary>
    FollowerState CurrentState;

    public CamBounds CamBounds_Ending;

    // Start

    static readonly dialogueSegment dial_bossStart = new dialogueSegment("boss_start", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_bossEnd = new dialogueSegment("boss_end", dialogueType.SceneSpecific);

    public override void Start()
    {
        base.Start();

        CurrentPosition = follower.position;

        // Reading .material gives the first bolt its own material instance. Assigning that
        // instance as sharedMaterial to both bolts lets one colour write fade both.
        material_ThunderBolt = renderer_firstBolt.material;
        color_thunderBolt.a = 1f;
        renderer_firstBolt.sharedMaterial = renderer_secondBolt.sharedMaterial = material_ThunderBolt; ;
        material_ThunderBolt.color = color_thunderBolt;

        // Both bolts stay hidden until the finale.
        renderer_firstBolt.enabled = renderer_secondBolt.enabled = false;
    }

    public override IEnumerator EventsCoroutine()
    {
        // The follower starts maxDistance to the left of piku, at the camera's height.
        CurrentPosition.y = pikuCam.trueCamTransform.position.y;
        CurrentPosition.x = piku.bodyRb.position.x - maxDistance;
        follower.transform.position = CurrentPosition;
        weatherManager.SwitchState(WeatherManager.WeatherState.THUNDER);
        LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.right);

        // The camera is snapped to the ending bounds, and the pan below later fades their
        // influence out.
        CamBounds_Ending.ForceRegister();
        LevelSpecific.S.PikuCam.InstantBounds(CamBounds_Ending);

        // Waits for any scene transition to finish before the intro plays.
        while (TransitionModule.S.isPlaying)
        {
            yield return null;
        }

        yield return Yields.WaitFor2Secs;
        yield return villager1._WaitForDialogue(dial_bossStart, piku);

        // With startPan_Duration at 5, influence is 1 at the start, 0.6 after 2 seconds, and set
        // to 0 when the bounds are unregistered.
        for (float i = 0; i < startPan_Duration; i += Time.deltaTime)
        {
            CamBounds_Ending.Influence = 1f - (i / startPan_Duration);
            yield return null;
        }
        CamBounds_Ending.ForceUnregister();
        CamBounds_Ending.Influence = 0f;

        yield return Yields.WaitFor2Secs;

        // Piku is briefly forced to face left, jumps in surprise, then orientation and input
        // control are handed back.
        piku.forceOrientation = direction.left;
        yield return Yields.WaitForASemiSec;
        piku.Jump(1f, true);
        piku.Act(expressionEnum.surprised, 0.5f, true);
        yield return Yields.WaitForASemiSec;
        piku.forceOrientation = direction.none;

        LevelSpecific.S.Piku.PlayerInput();

        // isDone ends the chase loop. onEnd records whether the loop ended at trigger_end rather
        // than by a catch.
        bool isDone = false;
        bool onEnd = false;
        while (!isDone)
        {
            // The end trigger is checked first, so reaching it wins over a catch in the same step.
            if (trigger_end.IsInside(piku))
            {
                onEnd = true;
                isDone = true;
                continue;
            }

            switch (CurrentState)
            {
                case FollowerState.FOLLOWING:
                    CurrentPosition.y = pikuCam.trueCamTransform.position.y;
                    // The loop waits one fixed update per pass, so speed is in units per second of
                    // physics time. Speed 5 with a 0.02 s step moves 0.1 per pass.
                    CurrentPosition.x += Time.fixedDeltaTime * speed;
                    // Leash: with piku at x 100 and maxDistance 20, a follower at 75 is pulled to
                    // 80, so it never falls further behind.
                    if (CurrentPosition.x < piku.bodyRb.position.x - maxDistance)
                    {
                        CurrentPosition.x = piku.bodyRb.position.x - maxDistance;
                    }
                    else if (CurrentPosition.x + targetOffset.x >= piku.bodyRb.position.x)
                    {
                        // Catch: once the follower's x plus targetOffset.x reaches piku's x, the
                        // loop ends with onEnd still false.
                        isDone = true;
                    }

                    follower.transform.position = CurrentPosition;
                    break;

                case FollowerState.HAS_KILLED:
                    // After a kill, waits until piku is alive again, then puts the follower back
                    // maxDistance behind and resumes following.
                    if (!piku.isDead)
                    {
                        CurrentPosition.x = CurrentPosition.x = piku.bodyRb.position.x - maxDistance;
                        CurrentPosition.y = pikuCam.trueCamTransform.position.y;
                        follower.transform.position = CurrentPosition;
                        CurrentState = FollowerState.FOLLOWING;
                    }
                    break;
            }


            yield return Yields.WaitForFixedUpdate;
        }

        if (!onEnd)
        {
            GameManager.SoundSystem.PlayW_SFX(SFX_SuckUpPiku, MouthTarget);

            // Piku's collider is switched off before piku is dragged to MouthTarget.
            piku.bodyCollider.enabled = false;

            piku.autoJuicer.Launch_ConstantShake(0.2f, 0.2f);
            piku.Act(expressionEnum.surprised, 0f, false);
            piku.CustomBehavior(null);

            piku.SetDepth(MouthTarget.position.z - 0.3f);

            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_suckedUp, 1.25f);

            Vector2 positionOnStart = piku.bodyRb.position;

            // Pulls piku from where it was caught to MouthTarget over 1.25 seconds with a quartic
            // ease-in, slow at first and fastest at the end.
            for (float i = 0; i < 1.25f; i += Time.fixedDeltaTime)
            {
                piku.bodyRb.MovePosition(Vector2.Lerp(positionOnStart, MouthTarget.position, EasingFunction.EaseInQuart(0f, 1f, i / 1.25f)));
                yield return Yields.WaitForFixedUpdate;
            }

            ScreenEffects.S.LaunchPuffParticle(piku.bodyRb.position);

            piku.Disable();
            yield return Yields.WaitFor2Secs;

            // Failed attempts are counted in persistent data under MountainBoss_Attempts, starting
            // from 0 if the key is absent.
            int bossAttempts = DataManager.Get("MountainBoss_Attempts", 0);
            bossAttempts++;
            DataManager.Set("MountainBoss_Attempts", bossAttempts);

            // The panel starts fully transparent and scaled to zero so the next loop can grow it
            // in.
            Color color_gameOverBG = background.color;
            color_gameOverBG.a = 0f;
            background.color = color_gameOverBG;
            rectTransform_gameOver.localScale = Vector3.zero;

            gameover_wrapper_inputs.SetActive(false);
            gameover_wrapper.SetActive(true);

            float volOnStart = as_loopRobot.maxVolume;
            float volOnStart_flying = as_loopFlying.maxVolume;

            // Over one second the robot and flying loops fade to 10% of their starting volume. The
            // panel springs to full size, with LerpUnclamped letting the spring overshoot 1, and
            // the backdrop alpha rises to 0.8.
            for (float i = 0; i < 1f; i += Time.deltaTime)
            {
                as_loopFlying.maxVolume = Mathf.Lerp(volOnStart_flying, volOnStart_flying * 0.1f, i);
                as_loopRobot.maxVolume = Mathf.Lerp(volOnStart, volOnStart * 0.1f, i);
                rectTransform_gameOver.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.Spring(0f,1f,i));
                color_gameOverBG.a = Mathf.Lerp(0f, 0.8f, EasingFunction.EaseOutSine(0f, 1f, i));
                background.color = color_gameOverBG;
				yield return null;
            }

            // Forces exactly full scale once the spring animation ends.
            rectTransform_gameOver.localScale = Vector3.one;
            yield return Yields.WaitForASec;
            gameover_wrapper_inputs.SetActive(true);
            
            int choice = 0;
            // choice 0 means undecided. Input is ignored while a transition plays or the game is
            // paused. Button 5 gives 2 and button 3 gives 1.
            while (choice == 0)
            {
                if (TransitionModule.S.isPlaying || GameManager.isPausing) { yield return null; continue; }

                if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(5))
                {
                     GameManager.SoundSystem.PlayUI_SFX(SFX_UI_Back);
                    choice = 2;
                }
                else if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(3))
                {
                    choice = 1;
                    GameManager.SoundSystem.PlayUI_SFX(SFX_UI_Confirm);
                }
                yield return null;
            }

            gameover_wrapper_inputs.SetActive(false);

            // 1 reloads the current scene. 2 leaves for the bunker scene.
            if (choice == 1)
            {
                TransitionModule.S.SceneTransition_Smooth(GameManager.CurrentSceneName, true);
            }
            else
            {
                TransitionModule.S.SceneTransition_Smooth(Scene_Bunker.SceneName, true);
            }
        }
        else
        {
            // Finale: the weather turns rainy and the camera is held on the ending bounds at full
            // influence while piku walks, rolling, to Pos_EndPosition.
            weatherManager.SwitchState(WeatherManager.WeatherState.RAINY);

            CamBounds_Ending.ForceRegister();
            CamBounds_Ending.Influence = 1f;

            piku.WalkTo(Pos_EndPosition, direction.right);
            piku.ForceRoll = true;

            Vector3 posOnStart = follower.position;
            // The robot slides to its end position over 2 seconds with a quad ease-out. Its z is
            // kept, so only x and y change.
            Vector3 posTarget = Pos_RobotEndPosition.position;
            posTarget.z = posOnStart.z;

            for (float i = 0; i < 2f; i += Time.deltaTime)
            {
                follower.position = Vector3.Lerp(posOnStart, posTarget, EasingFunction.EaseOutQuad(0f, 1f, i / 2f));
                yield return null;
            }

            // Waits for piku to arrive before the thunder sequence.
            while (!piku.onTarget)
            {
                yield return null;
            }

            piku.ForceRoll = false;
            piku.BehaviorStart_StickTo(direction.left);
            piku.LookIntenselyAt(MouthTarget);
            yield return Yields.WaitForASec;
			weatherManager.LaunchThunder();
            color_thunderBolt.a = 1f;
            material_ThunderBolt.color = color_thunderBolt;
            renderer_firstBolt.enabled = true;

            // The first bolt fades from alpha 1 to 0 over three quarters of the weather manager's
            // thunder duration, then is hidden.
            for (float i = 0; i < weatherManager.Thunder_Duration * 0.75f; i += Time.deltaTime)
            {
                color_thunderBolt.a = 1f - (i / (weatherManager.Thunder_Duration * 0.75f));
                material_ThunderBolt.color = color_thunderBolt;
                yield return null;
            }
            renderer_firstBolt.enabled = false;

            renderer_zapperPanel.sharedMaterial = material_OK;

            // Waits for villager1 to stand before the closing dialogue. Villager1 then kicks
            // km_button, and the script waits until the kick registers.
            while (!villager1.isStandingUp) { yield return null; }

            yield return villager1._WaitForDialogue(dial_bossEnd, piku, DialMove.NoneAndNoDirection);
            yield return Yields.WaitForAQuarterSec;

            villager1.Kick(km_button);

            while (km_button.kickedCount == 0)
            {
                yield return null;
            }

            GameManager.SoundSystem.PlayW_SFX(SFX_LaserLoad, transform_zapperPole.position);

            Vector3 zapScale = Vector3.one;

            // Wind-up: over one second the pole squashes to 0.7 wide and 1.2 tall with a cubic
            // ease-in.
            for (float i = 0; i < 1f; i += Time.deltaTime)
            {
                zapScale.x = Mathf.Lerp(1f, 0.7f, EasingFunction.EaseInCubic(0f, 1f, i / 1f));
                zapScale.y = Mathf.Lerp(1f, 1.2f, EasingFunction.EaseInCubic(0f, 1f, i / 1f));
                transform_zapperPole.localScale = zapScale;
                yield return null;
            }

            yield return Yields.WaitForAQuarterSec;

            GameManager.SoundSystem.PlayW_SFX(SFX_LaserShoot, transform_zapperPole.position);

            renderer_secondBolt.enabled = true;

            GameManager.SoundSystem.PlayW_SFX(SFX_Explosion, follower.position);

            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_explosion, 0.8f);

            particles_explosion.Play();
            // The robot wrappers are swapped for the destroyed version, together with the
            // explosion particles, sound, rumble and camera shake.
            wrapper_giantRobot.SetActive(false);
            wrapper_destroyedRobot.SetActive(true);

            LevelSpecific.S.PikuCam.Shake(0.5f, 2f);

            // Over 0.2 seconds the shared bolt material fades from alpha 1 to 0 while the pole
            // returns from 0.6 toward 1. LerpUnclamped lets the spring ease overshoot.
            for (float i = 0; i < 0.2f; i += Time.deltaTime)
            {
                color_thunderBolt.a = 1f - (i / 0.2f);
                material_ThunderBolt.color = color_thunderBolt;
                zapScale.x = Mathf.LerpUnclamped(0.6f, 1f, EasingFunction.Spring(0f, 1f, i / 0.2f));
                zapScale.y = Mathf.LerpUnclamped(0.6f, 1f, EasingFunction.EaseInQuint(0f, 1f, i / 0.2f));
                transform_zapperPole.localScale = zapScale;
                yield return null;
            }

            renderer_secondBolt.enabled = false;

            villager1.Act(expressionEnum.happy, 0f, false);
            villager2.Act(expressionEnum.happy, 0f, false);
            villager3.Act(expressionEnum.happy, 0f, false);

            villager1.Dance(true);
            villager2.Dance(true);
            villager3.Dance(true);

            villager1.Jump(1f, false);
            villager2.Jump(1f, false);
            villager3.Jump(1f, false);

            piku.Act(expressionEnum.surprised, 0.2f, false);
            piku.Jump(1f, false);

            yield return Yields.WaitFor2Secs;

            // Starts story segment 28 before the transition to the bunker scene.
            MainStory_Manager.S.StartNewSegment(28, false);
            TransitionModule.S.SceneTransition_Smooth(Scene_Bunker.SceneName, true, TransitionType.PRETTY_LITTLE_CIRCLES);
        }
    }

    /// <summary>
    /// Marks the catch and passes target_startPosition to piku.Kill. The chase loop then waits in
    /// HAS_KILLED until piku is alive again.
    /// </summary>
    void CatchTarget()
    {
        CurrentState = FollowerState.HAS_KILLED;
        targetCatched = true;
        piku.Kill(target_startPosition);
    }

    /// <summary>
    /// Editor gizmos: a red cross at the catch point, and a dashed line showing the maxDistance
    /// leash to piku's left.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (follower)
            GizmosX.DrawCross(follower.position + (Vector3)targetOffset, 1f, Color.red);

        if (piku)
        {
            GizmosX.DrawDashedLine(piku.bodyRb.position, piku.bodyRb.position + Vector2.left * maxDistance, 5f, Color.black);
        }
    }
}

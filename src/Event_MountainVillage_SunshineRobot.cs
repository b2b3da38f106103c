/*
 * Runs a one-time cutscene coroutine, but only when the main story is at segment 10. It waits for
 * Piku to enter a trigger, then plays alternating dialogue between the mayor and villagers. A claw
 * lowers, grabs Villager_Eli and rises, after which the robot is pushed off through its rigidbody
 * while money particles play. The two remaining villagers then walk out of view, and the story
 * moves to segment 11. Camera framing swaps between two CamBounds, always unregistering one before
 * registering the other. On every run, whatever the segment, InTown_Eli is disabled, the big-money
 * wrapper is shown, and from segment 26 on Event_BeforeBoss is started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pikuniku;
using Pikuniku.Event;
using NaughtyAttributes;
using Rewired;

public class Event_MountainVillage_SunshineRobot : EventScript{

    public Villager Villager_Eli;
    public Villager Villager2;
    public Villager Villager3;
    /// <summary>
    /// Disabled at the end of every run of the coroutine, not only after the segment 10 sequence.
    /// </summary>
    public Villager InTown_Eli;
    public Villager Mayor;
    /// <summary>
    /// Speaks the lines after Villager_Eli has been disabled, once the claw has risen to its middle
    /// position.
    /// </summary>
    public Villager Claw_Eli;
    public Transform GiantRobot;
    /// <summary>
    /// Turned on before waiting for the trigger and turned off once the villagers have left, so the
    /// scene's actors only exist during the segment 10 sequence.
    /// </summary>
    public GameObject FullWrapper;
    /// <summary>
    /// Only one of these two bounds is registered at any moment of the sequence; each switch
    /// unregisters the current one first, and the villagers' bounds are unregistered at the very
    /// end.
    /// </summary>
    public CamBounds CamBounds_Villagers;
    public CamBounds CamBounds_Robot;
    public EventTrigger Trigger_NearVillagers;
    /// <summary>
    /// Villager3 walks here and Villager2 follows it; the sequence waits until Villager2 is off
    /// camera.
    /// </summary>
    public Transform Pos_FarAway;
    public Piku piku;

    /// <summary>
    /// These two wrappers are swapped when the claw reaches Pos_ClawDown: the open one is hidden
    /// and the closed one shown.
    /// </summary>
    public GameObject Claw_OpenWrapper;
    public GameObject Claw_CloseWrapper;
    public Transform Claw_OpenTransform;
    public Transform Claw_CloseTransform;
    /// <summary>
    /// Moved by the coroutine from Pos_ClawUp to Pos_ClawDown, then up to Pos_ClawMiddle.
    /// </summary>
    public Transform ClawTransfrom;
    public Transform Pos_ClawUp;
    public Transform Pos_ClawDown;
    public Transform Pos_ClawMiddle;

    public ParticleSystem particles_money;
    /// <summary>
    /// The coroutine polls this every frame after the robot leaves and stops the money particles
    /// only once it reports not visible.
    /// </summary>
    public VisibilityDetector vd_money;

    /// <summary>
    /// Driven in fixed-step increments while the robot leaves, then zeroed once the camera is back
    /// on the villagers.
    /// </summary>
    public Rigidbody2D rbRobot;
    public GameObject Wrapper_BigMoney;
    public SFX_Object SFX_MoneyRain;
    public SFX_Object SFX_Clang;
    public LoopingAudioSource las_helix;

    /// <summary>
    /// Started from the end of the coroutine whenever the story segment is 26 or higher.
    /// </summary>
    public EventScript Event_BeforeBoss;

    /// <summary>
    /// Each segment is looked up by its key among scene-specific dialogue. The fields are static
    /// readonly, so every instance of this event shares them.
    /// </summary>
    static readonly dialogueSegment dial_sunshine1 = new dialogueSegment("sunshineEvent1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine2 = new dialogueSegment("sunshineEvent2", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine3 = new dialogueSegment("sunshineEvent3", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine4 = new dialogueSegment("sunshineEvent4", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine5 = new dialogueSegment("sunshineEvent5", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine6 = new dialogueSegment("sunshineEvent6", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine7 = new dialogueSegment("sunshineEvent7", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine8 = new dialogueSegment("sunshineEvent8", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine9 = new dialogueSegment("sunshineEvent9", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine10 = new dialogueSegment("sunshineEvent10", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine11 = new dialogueSegment("sunshineEvent11", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine12 = new dialogueSegment("sunshineEvent12", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine13 = new dialogueSegment("sunshineEvent13", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine14 = new dialogueSegment("sunshineEvent14", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine15 = new dialogueSegment("sunshineEvent15", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine16 = new dialogueSegment("sunshineEvent16", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine17 = new dialogueSegment("sunshineEvent17", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine18 = new dialogueSegment("sunshineEvent18", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine19 = new dialogueSegment("sunshineEvent19", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_sunshine20 = new dialogueSegment("sunshineEvent20", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine21 = new dialogueSegment("sunshineEvent21", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine22 = new dialogueSegment("sunshineEvent22", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine23 = new dialogueSegment("sunshineEvent23", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine24 = new dialogueSegment("sunshineEvent24", dialogueType.SceneSpecific);
    /// <summary>
    /// Plays right after the money rain starts, between segments 24 and 25.
    /// </summary>
    static readonly dialogueSegment dial_sunshine24_1 = new dialogueSegment("sunshineEvent24.1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine25 = new dialogueSegment("sunshineEvent25", dialogueType.SceneSpecific);

    static readonly dialogueSegment dial_sunshine26 = new dialogueSegment("sunshineEvent26", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine27 = new dialogueSegment("sunshineEvent27", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_sunshine28 = new dialogueSegment("sunshineEvent28", dialogueType.SceneSpecific);

    public override IEnumerator EventsCoroutine()
    {

        // Everything inside this block is the cutscene; at any other segment, only the lines after
        // the block run.
        if (MainStory_Manager.S.CurrentSegment == 10)
        {
            FullWrapper.SetActive(true);
            // Blocks until Piku is inside the trigger.
            yield return Trigger_NearVillagers.WaitUntilInside(piku);
            piku.LookIntenselyAt(Villager_Eli);
            // Piku stays attached and facing Villager_Eli for the whole scene; PlayerInput near
            // the end hands control back.
            piku.BehaviorStart_StickToWithOrientation(Villager_Eli.bodyTransform);
            CamBounds_Villagers.ForceRegister();

            yield return Yields.WaitForASemiSec;

            Mayor.Act(expressionEnum.happy);

            // Villager3 speaks the first line to Piku; later lines pass no listener.
            yield return Villager3._WaitForDialogue(dial_sunshine1, piku);

            // Switches framing to the robot: the villagers' bounds come off before the robot's go
            // on.
            CamBounds_Villagers.ForceUnregister();
            CamBounds_Robot.ForceRegister();
            yield return Yields.WaitForASec;


            yield return Mayor._WaitForDialogue(dial_sunshine2);
            yield return Villager_Eli._WaitForDialogue(dial_sunshine4);
            yield return Villager3._WaitForDialogue(dial_sunshine5);

            yield return Mayor._WaitForDialogue(dial_sunshine6);
            yield return Villager_Eli._WaitForDialogue(dial_sunshine7);

            yield return Villager3._WaitForDialogue(dial_sunshine8);

            Mayor.Act(expressionEnum.none);
            yield return Mayor._WaitForDialogue(dial_sunshine9);
            yield return Villager_Eli._WaitForDialogue(dial_sunshine10);
            yield return Villager3._WaitForDialogue(dial_sunshine11);


            Mayor.Act(expressionEnum.surprised);
            yield return Mayor._WaitForDialogue(dial_sunshine12);
            yield return Villager_Eli._WaitForDialogue(dial_sunshine13);
            yield return Villager3._WaitForDialogue(dial_sunshine14);

            yield return Mayor._WaitForDialogue(dial_sunshine15);
            yield return Villager_Eli._WaitForDialogue(dial_sunshine16);
            yield return Villager3._WaitForDialogue(dial_sunshine17);

            yield return Mayor._WaitForDialogue(dial_sunshine18);
            Mayor.Act(expressionEnum.closed);
            yield return Yields.WaitForASec;
            Mayor.Act(expressionEnum.surprised);
            yield return Mayor._WaitForDialogue(dial_sunshine19);


            Villager_Eli.LookStopIntense();
            Villager_Eli.BehaviorStart_StickTo(direction.right);
            Villager2.Dance(false, 144);
            Villager3.Dance(false, 144);
            Villager2.BehaviorStart_StickTo(direction.left);
            Villager3.BehaviorStart_StickTo(direction.left);
            Villager2.LookIntenselyAt(Villager_Eli);
            Villager3.LookIntenselyAt(Villager_Eli);
            Villager2.Act();
            Villager3.Act();
            Villager_Eli.Act(expressionEnum.cute);

            yield return Villager_Eli._WaitForDialogue(dial_sunshine20);

            CamBounds_Robot.ForceUnregister();
            CamBounds_Villagers.ForceRegister();
            yield return Yields.WaitForASec;

            Mayor.Act(expressionEnum.happy);
            yield return Villager_Eli._WaitForDialogue(dial_sunshine21);

            yield return Yields.WaitForASemiSec;
            CamBounds_Villagers.ForceUnregister();
            CamBounds_Robot.ForceRegister();

            yield return Yields.WaitForThreeThirdSec;

            yield return Mayor._WaitForDialogue(dial_sunshine22);
            Mayor.Act();

            {
                // Lowers the claw over about 1.5 seconds. The loop adds Time.deltaTime each frame
                // and divides by 1.5, so the factor runs from 0 up to just under 1. For example,
                // at i = 0.75 the factor is 0.5, and EaseInOutCubic gives the midpoint between the
                // two positions.
                for (float i = 0; i < 1.5f; i += Time.deltaTime)
                {
                    float lerpFactor = i / 1.5f;
                    ClawTransfrom.position = Vector3.Lerp(Pos_ClawUp.position, Pos_ClawDown.position, EasingFunction.EaseInOutCubic(0, 1, lerpFactor));
                    yield return null;
                }
            }

            // At the bottom the claw's open visual is replaced by the closed one, and the clang
            // plays.
            Claw_OpenWrapper.SetActive(false);
            Claw_CloseWrapper.SetActive(true);
            GameManager.SoundSystem.PlayW_SFX(SFX_Clang);
            yield return Yields.WaitForASemiSec;


            {
                // Lifts the claw from the bottom to the middle position, with the same 1.5-second
                // ease.
                for (float i = 0; i < 1.5f; i += Time.deltaTime)
                {
                    float lerpFactor = i / 1.5f;
                    ClawTransfrom.position = Vector3.Lerp(Pos_ClawDown.position, Pos_ClawMiddle.position, EasingFunction.EaseInOutCubic(0, 1, lerpFactor));
                    yield return null;
                }
            }

            // Villager_Eli is hidden once the claw is up; Claw_Eli speaks from here on.
            Villager_Eli.Disable();

            yield return Yields.WaitForASemiSec;
            yield return Claw_Eli._WaitForDialogue(dial_sunshine23);

            Mayor.Act(expressionEnum.happy);
            yield return Mayor._WaitForDialogue(dial_sunshine24);
            particles_money.Play();
            GameManager.SoundSystem.PlayW_SFX(SFX_MoneyRain);
            yield return Mayor._WaitForDialogue(dial_sunshine24_1);

            Mayor.Act(expressionEnum.cute);
            yield return Claw_Eli._WaitForDialogue(dial_sunshine25);



            // The two villagers turn to face Claw_Eli before the robot moves.
            Villager2.BehaviorStart_StickTo(direction.right);
            Villager3.BehaviorStart_StickTo(direction.right);
            Villager2.LookIntenselyAt(Claw_Eli);
            Villager3.LookIntenselyAt(Claw_Eli);

            Wrapper_BigMoney.SetActive(true);

            {
                // Steps by Time.fixedDeltaTime and waits for each FixedUpdate, so the loop spans
                // about one second of physics steps. Speed is lerpFactor * 13 *
                // EaseInQuad(lerpFactor); at a factor of 0.5 that gives 0.5 * 13 * 0.25 = 1.625 to
                // the right. Rotation eases toward -13.
                for (float i = 0; i < 1f; i += Time.fixedDeltaTime)
                {
                    float lerpFactor = i / 1f;
                    rbRobot.velocity = Vector3.right * lerpFactor * 13 * EasingFunction.EaseInQuad(0f, 1f, lerpFactor);
                    rbRobot.rotation = EasingFunction.EaseInOutQuad(0, 1, lerpFactor) * -13;

                    yield return Yields.WaitForFixedUpdate;
                }

            }

            // The robot keeps the last velocity set above while the coroutine waits for the money
            // to leave the view.
            while (vd_money.isVisible)
            {
                yield return null;
            }

            particles_money.Stop();

            CamBounds_Robot.ForceUnregister();
            CamBounds_Villagers.ForceRegister();

            // Stops the looping helix audio once the robot is gone.
            las_helix.Stop();

            yield return Yields.WaitForThreeThirdSec;


            // Zeroed only after the three-thirds-second wait, so the robot keeps moving until
            // then.
            rbRobot.velocity = Vector2.zero;
            Villager3.BehaviorStart_StickTo(direction.left);
            Villager3.LookIntenselyAt(Villager2);
            Villager2.LookIntenselyAt(Villager3);
            yield return Villager2._WaitForDialogue(dial_sunshine26, Villager3);
            yield return Villager3._WaitForDialogue(dial_sunshine27, Villager2);
            yield return Villager2._WaitForDialogue(dial_sunshine28, Villager3);

            piku.LookIntenselyAt(Villager2);

            // Villager3 walks away and Villager2 follows. The loop below checks Villager2's
            // bounds, legs included, against the Piku camera each frame, and both villagers are
            // disabled once Villager2 is out of view.
            Villager3.WalkTo(Pos_FarAway, direction.right);
            Villager2.BehaviorStart_Follow(Villager3);
            Villager3.LookIntenselyAt(Pos_FarAway);

            while (LevelSpecific.S.PikuCam.IsVisible(Villager2.BoundsWithLegs))
            {
                yield return null;
            }

            Villager2.Disable();
            Villager3.Disable();

            CamBounds_Villagers.ForceUnregister();

            FullWrapper.SetActive(false);
            piku.LookStopIntense();
            // Releases the stickiness and stare set at the start and gives control back to the
            // player.
            piku.PlayerInput();

            // Advances the story; the false argument is passed as is.
            MainStory_Manager.S.StartNewSegment(11, false);
        }

        // Runs on every start of this event, including at segments other than 10.
        InTown_Eli.Disable();
        Wrapper_BigMoney.SetActive(true);
        // From segment 26 onward, this event hands off to the before-boss event each time it runs.
        if (MainStory_Manager.S.CurrentSegment >= 26)
        {
            Event_BeforeBoss.StartEvent();
        }


    }
}

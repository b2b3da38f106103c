/*
 * Drives the scripted escape from the prison, through the archive department, to the town mockup
 * as one coroutine, in blocks for story segments 40, 41 and 42. The blocks are plain ifs in
 * sequence, so once StartNewSegment has moved CurrentSegment on, the next block runs in the same
 * pass, and a run that starts at a later segment goes straight to its block. Each block mixes
 * cutscene steps (camera target, dialogue, walking, tweened props) with waits on player-driven
 * conditions such as entering an EventTrigger or destroying the camera. Control returns to the
 * player through piku.PlayerInput, and the coroutine always ends by starting eventScript_part2.
 */
using Pikuniku.Event;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Event_HQ_Escape1 : EventScript
{
    public Piku piku;
    public Worm prison_Worm;
    public MayorRobot prison_Robot;

    [Header("Intro cinematic")]
    public CamBounds intro_camBounds;
    public CamBounds intro_startCamBounds;
    public GameObject intro_wrapper;

    [Space]
    public SwipeDoor door_PrisonL;

    public HQ_DestroyableCamera destroyableCamera;
    public Collider2D collider_prisonDoor;
    public Transform transform_prisonDoor_UP; 
    public Transform transform_prisonDoor_DOWN;
    public Rigidbody2D rb_prisonDoor_Lock;
    public Collider2D collider_prisonDoor_Lock;

    [Space]
    public Transform pos_robot_inFrontOfPrisonDoor;
    public Transform pos_robot_TVRoom_DoorRight; 
    public Transform pos_robot_TVRoom_Door_Left;
    public Transform pos_piku_inFrontOfPrisonDoor;
    public Transform pos_worm_inTVRoom;
    public Transform pos_worm_inFrontOfPrisonDoor;
    public Transform transform_lockKey;
    public Transform transform_keyTVRoom;

    [Space]
    public MeshRenderer meshRenderer_prisonScreen;
    public Material mat_prisonScreen_snow;
    public EventTrigger trigger_afterPrison;

    [Space]
    [Header("Part 2")]
    public EventTrigger trigger_midSave;
    public EventTrigger trigger_archDpt_start;
    public EventTrigger trigger_archDpt_beforeDoor;
    public SwipeDoor archDpt_brokenDoor;
    public AutoButton archDpt_brokenDoor_autoButton;
    public MayorRobot archDpt_robotDoor1;
    public MayorRobot archDpt_robotDoor2;
    public EventTrigger trigger_archDpt_afterBrokenDoor;
    public Worm worm_insideArchDpt;
    public Worm worm_afterBrokenDoor;
    public Transform pos_wormBeforeArchDpt;

    [Header("Town mockup")]
    public Villager townMockup_mayor;
    public MayorRobot townMockup_robotLeft;
    public MayorRobot townMockup_robotRight;
    public Transform townMockup_awayPos;
    public EventTrigger trigger_townMockup;
    public Collider2D townMockup_fakeGroundCollider;

    [Space]
    public EventScript eventScript_part2;

    [Space]
    public SFX_Object SFX_CameraDestroyed;
    public SFX_Object SFX_PrisonDoorUnlocked;
    public LoopingAudioSource las_startRobotHelix;

    /// <summary>
    /// Local positions of the lock key before and after it slides into the door lock: x goes from
    /// 1.6 to 0.05, while y and z stay fixed.
    /// </summary>
    Vector3 pos_lockKey_normal = new Vector3(1.6f, 0.125f, 0.1f);
    Vector3 pos_lockKey_inside = new Vector3(0.05f, 0.125f, 0.1f);

    /// <summary>
    /// Dialogue segments built once per key as statics, so every instance shares the same objects.
    /// </summary>
    static readonly dialogueSegment dial_startRobot = new dialogueSegment("startRobot");
    static readonly dialogueSegment dial_startWorm1 = new dialogueSegment("startWorm1");
    static readonly dialogueSegment dial_startWorm2 = new dialogueSegment("startWorm2");
    static readonly dialogueSegment dial_startWorm3 = new dialogueSegment("startWorm3");
    static readonly dialogueSegment dial_startWorm2_reminder = new dialogueSegment("startWorm2_reminder");
    static readonly dialogueSegment dial_robot_camDestroyed1 = new dialogueSegment("robot_camDestroyed1");
    static readonly dialogueSegment dial_robot_camDestroyed2 = new dialogueSegment("robot_camDestroyed2");
    static readonly dialogueSegment dial_worm_camDestroyed3 = new dialogueSegment("worm_camDestroyed3");
    static readonly dialogueSegment dial_robot_camDestroyed4 = new dialogueSegment("robot_camDestroyed4");
    static readonly dialogueSegment dial_worm_camDestroyed5 = new dialogueSegment("worm_camDestroyed5");
    static readonly dialogueSegment dial_worm_camDestroyed6 = new dialogueSegment("worm_camDestroyed6");
    static readonly dialogueSegment dial_worm_camDestroyed_reminder = new dialogueSegment("worm_camDestroyed_reminder");

    static readonly dialogueSegment dial_robot_askDoor1 = new dialogueSegment("robot_askDoor1");
    static readonly dialogueSegment dial_robot_askDoor2 = new dialogueSegment("robot_askDoor2");
    static readonly dialogueSegment dial_robot_askDoor3 = new dialogueSegment("robot_askDoor3");
    static readonly dialogueSegment dial_robot_askDoor4 = new dialogueSegment("robot_askDoor4");
    static readonly dialogueSegment dial_robot_askDoor5 = new dialogueSegment("robot_askDoor5");
    static readonly dialogueSegment dial_robot_askDoor6 = new dialogueSegment("robot_askDoor6");
    static readonly dialogueSegment dial_robot_askDoor7 = new dialogueSegment("robot_askDoor7");

    static readonly dialogueSegment dial_archDpt_worm1 = new dialogueSegment("archDpt_worm1");
    static readonly dialogueSegment dial_archDpt_worm2 = new dialogueSegment("archDpt_worm2");
    static readonly dialogueSegment dial_archDpt_wormReminder = new dialogueSegment("archDpt_wormReminder");
    static readonly dialogueSegment dial_archDpt_afterBrokenDoor = new dialogueSegment("archDpt_after");

    static readonly dialogueSegment dial_archDpt_townMockup1 = new dialogueSegment("archDpt_townMockup1");
    static readonly dialogueSegment dial_archDpt_townMockup2 = new dialogueSegment("archDpt_townMockup2");
    static readonly dialogueSegment dial_archDpt_townMockup3 = new dialogueSegment("archDpt_townMockup3");
    static readonly dialogueSegment dial_archDpt_townMockup4 = new dialogueSegment("archDpt_townMockup4");
    static readonly dialogueSegment dial_archDpt_townMockup5 = new dialogueSegment("archDpt_townMockup5");
    static readonly dialogueSegment dial_archDpt_townMockup6 = new dialogueSegment("archDpt_townMockup6");
    static readonly dialogueSegment dial_archDpt_townMockup7 = new dialogueSegment("archDpt_townMockup7");

    public override IEnumerator EventsCoroutine()
    {
        // Starts false on every run of the coroutine, so the guarded robot reset below runs
        // whenever the segment 40 block is entered.
        bool hasBeenSetup = false;

        if (MainStory_Manager.S.CurrentSegment == 40)
        {
            // Stops world music track 0 with no fade; it is rewound and restarted later, while the
            // swipe transition covers the screen.
            GameManager.SoundSystem.WorldMusic.StopTrack(0, 0f);

            if (!hasBeenSetup)
            {
                hasBeenSetup = true;
                //We always put the robot at the 'pos in front of prison door" in case he has walked away
                prison_Robot.Teleport(pos_robot_inFrontOfPrisonDoor, true);
                prison_Robot.WalkTo(pos_robot_inFrontOfPrisonDoor, direction.none);
            }

            yield return null;
            yield return null;
            // Snaps the camera to the intro bounds and pins Piku facing the robot for the opening
            // shot; the bounds are replaced once the transition has closed.
            LevelSpecific.S.PikuCam.InstantBounds(intro_camBounds);
            piku.BehaviorStart_StickToWithOrientation(prison_Robot.bodyTransform);
            piku.LookIntenselyAt(prison_Robot);

            // Lets any transition already running finish, holds the shot for five seconds, then
            // swipes closed and stops the helix loop.
            while (TransitionModule.S.isPlaying)
                yield return null;

            yield return Yields.WaitFor5Secs;

            TransitionModule.S.Close(1f, TransitionModule.S.TFX_SwipeLeft);
            las_startRobotHelix.Stop(false);

            // Waits for the swipe to fully cover the screen, so the bounds swap and the hiding of
            // the intro wrapper happen out of view.
            while (TransitionModule.S.isPlaying)
                yield return null;

            intro_camBounds.ForceUnregister();
            LevelSpecific.S.PikuCam.InstantBounds(intro_startCamBounds);
            intro_wrapper.SetActive(false);

            yield return Yields.WaitForASemiSec;

            // Rewinds every world-music source to zero before playing track 0, so the track starts
            // from its beginning on all sources.
            for (int i = 0; i < GameManager.SoundSystem.WorldMusic.Sources.Length; i++)
            {
                GameManager.SoundSystem.WorldMusic.Sources[i].AS.time = 0f;
            }
            GameManager.SoundSystem.WorldMusic.PlayTrack(0);

            TransitionModule.S.Open(1f, TransitionModule.S.TFX_SwipeLeft);

            while (TransitionModule.S.isPlaying)
                yield return null;

            yield return Yields.WaitForASec;

            // Camera follows the robot's body while it talks; then it walks to the left TV-room
            // door, and the loop waits for onTarget before the door opens.
            PikuCamera_SinglePlayer.S.TargetToFollow = prison_Robot.bodyRb.transform;
            yield return prison_Robot._WaitForDialogue(dial_startRobot, piku);
            piku.BehaviorStart_StickToWithOrientation(prison_Robot.bodyTransform);
            prison_Robot.WalkTo(pos_robot_TVRoom_Door_Left, direction.right);
            while (!prison_Robot.onTarget)
                yield return null;

            door_PrisonL.Open();
            // Polls the door component's enabled flag, and only then sends the robot toward the
            // centre of its wander area.
            while (!door_PrisonL.enabled)
                yield return null;
            prison_Robot.WalkTo(prison_Robot.wanderRect.GetCenter(), direction.right);

            // Waits until the robot's left edge is more than 3 units right of the door. Example:
            // door at x 10 and min.x 12.5 gives 9.5 < 10, so it keeps waiting; min.x 13.2 gives
            // 10.2, and the door closes behind the robot.
            while (prison_Robot.bodyBounds.min.x - 3f < door_PrisonL.selfTransform.position.x)
                yield return null;

            prison_Robot.BehaviorStart_Wander();
            door_PrisonL.Close();
            yield return Yields.WaitForASec;

            piku.LookStopIntense(prison_Robot);
            PikuCamera_SinglePlayer.S.TargetToFollow = piku.bodyRb.transform;
            yield return Yields.WaitForASec;
            // The worm wakes and the two characters lock eyes; Piku's jump and half-second
            // surprised face react to it.
            prison_Worm.GetUp();
            prison_Worm.LookIntenselyAt(piku);
            piku.LookIntenselyAt(prison_Worm);
            piku.Jump(1f);
            piku.Act(expressionEnum.surprised, 0.5f, true);

            yield return Yields.WaitForASec;

            yield return prison_Worm._WaitForDialogue(dial_startWorm1, piku);
            yield return Yields.WaitForASemiSec;
            prison_Worm.LookIntenselyAt(prison_Robot);
            yield return Yields.WaitForASec;
            prison_Worm.LookIntenselyAt(piku);
            yield return Yields.WaitForASemiSec;

            yield return prison_Worm._WaitForDialogue(dial_startWorm2, piku);

            // After the scripted lines, the worm keeps a reminder line and can be talked to while
            // the player is free.
            prison_Worm.SetDialogues(dial_startWorm2_reminder);
            prison_Worm.canTalk = true;

            piku.PlayerInput();

            // Player-driven gate: the cutscene resumes only once destroyableCamera reports
            // isDestroyed.
            while (!destroyableCamera.isDestroyed)
                yield return null;

            GameManager.SoundSystem.PlayW_SFX(SFX_CameraDestroyed, destroyableCamera.rb.position, 1f);
            // Assigns the snow material through sharedMaterial, which sets the renderer's material
            // without creating a per-renderer instance.
            meshRenderer_prisonScreen.sharedMaterial = mat_prisonScreen_snow;

            // The worm stops talking and hides, and Piku is pinned facing the prison door while
            // the robot comes back.
            prison_Worm.LookStopIntense();
            prison_Worm.canTalk = false;
            prison_Worm.GetDown();
            piku.BehaviorStart_StickToWithOrientation(door_PrisonL.selfTransform);

            yield return Yields.WaitForASec;
            PikuCamera_SinglePlayer.S.TargetToFollow = prison_Robot.bodyRb.transform;
            yield return Yields.WaitForASemiSec;
            piku.LookIntenselyAt(prison_Robot);

            yield return prison_Robot._WaitForDialogue(dial_robot_camDestroyed1, piku);

            prison_Robot.WalkTo(pos_robot_inFrontOfPrisonDoor, direction.left);
            piku.WalkTo(pos_piku_inFrontOfPrisonDoor, direction.right);

            // The robot walks left, and this loop waits until its left edge is within 4 units of
            // the door (min.x - 4 <= door x). The door then opens, and the next loop waits until
            // the robot's right edge is more than 3 units left of the door before closing it.
            while (prison_Robot.bodyBounds.min.x - 4f > door_PrisonL.selfTransform.position.x)
                yield return null;

            door_PrisonL.Open();
            while (prison_Robot.bodyBounds.max.x + 3f > door_PrisonL.selfTransform.position.x)
                yield return null;

            door_PrisonL.Close();

            // The worm is moved into the TV room while the camera is still on the robot.
            prison_Worm.Teleport(pos_worm_inTVRoom, true, false);
            prison_Worm.GetUp();

            piku.LookIntenselyAt(prison_Robot);
            yield return prison_Robot._WaitForDialogue(dial_robot_camDestroyed2, piku);

            PikuCamera_SinglePlayer.S.TargetToFollow = prison_Worm.transform;

            // The key is shown at full scale, then shrunk over 0.5 s with EaseInBack.
            // LerpUnclamped is needed because that ease dips below 0, briefly making the key
            // slightly larger than one before it collapses.
            transform_keyTVRoom.localScale = Vector3.one;
            yield return Yields.WaitForASec;

            yield return prison_Worm._WaitForDialogue(dial_worm_camDestroyed3, null);

            for (float timer = 0f; timer < 0.5f; timer += Time.deltaTime)
            {
                transform_keyTVRoom.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.zero, EasingFunction.EaseInBack(0f, 1f, timer / 0.5f));
                yield return null;
            }
            // The loop exits with the last eased value short of the end, so the scale is snapped
            // to exactly zero.
            transform_keyTVRoom.localScale = Vector3.zero;
            prison_Worm.GetDown();

            yield return Yields.WaitForASec;

            PikuCamera_SinglePlayer.S.TargetToFollow = prison_Robot.transform;
            yield return Yields.WaitForASec;
            yield return prison_Robot._WaitForDialogue(dial_robot_camDestroyed4, piku);

            // The worm is placed at the prison door while the camera follows the robot, which
            // repeats the walk back into the TV room; this exit uses a 2-unit margin instead of 3.
            prison_Worm.Teleport(pos_worm_inFrontOfPrisonDoor, true);
            prison_Robot.WalkTo(pos_robot_TVRoom_Door_Left, direction.right);
            while (!prison_Robot.onTarget)
                yield return null;

            door_PrisonL.Open();
            while (!door_PrisonL.enabled)
                yield return null;
            prison_Robot.WalkTo(prison_Robot.wanderRect.GetCenter(), direction.right);

            while (prison_Robot.bodyBounds.min.x - 2f < door_PrisonL.selfTransform.position.x)
                yield return null;

            prison_Robot.BehaviorStart_Wander();
            door_PrisonL.Close();

            yield return Yields.WaitForASec;

            PikuCamera_SinglePlayer.S.TargetToFollow = prison_Worm.transform;

            yield return Yields.WaitForASec;
            prison_Worm.GetUp();

            piku.LookIntenselyAt(prison_Worm);
            yield return Yields.WaitForASec;

            yield return prison_Worm._WaitForDialogue(dial_worm_camDestroyed5, null);

            // The lock key grows over 0.75 s with EaseOutBack, which overshoots past 1 near the
            // end (hence LerpUnclamped), and is then snapped to exactly one.
            for (float timer = 0f; timer < 0.75f; timer += Time.deltaTime)
            {
                transform_lockKey.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.EaseOutBack(0f, 1f, timer / 0.75f));
                yield return null;
            }
            transform_lockKey.localScale = Vector3.one;

            yield return Yields.WaitForASemiSec;

            // Slides the key in local space from the normal to the inside position with
            // EaseInCubic; that ease stays within 0..1, so a clamped Lerp is enough.
            for (float timer = 0f; timer < 0.75f; timer += Time.deltaTime)
            {
                transform_lockKey.localPosition = Vector3.Lerp(pos_lockKey_normal, pos_lockKey_inside, EasingFunction.EaseInCubic(0f, 1f, timer / 0.75f));
                yield return null;
            }
            transform_lockKey.localPosition = pos_lockKey_inside;

            GameManager.SoundSystem.PlayW_SFX(SFX_PrisonDoorUnlocked, transform_lockKey.position);
            // Hands the lock to physics and flings it up and left (vx -2, vy 3), spinning at -15
            // degrees per second. Ignoring collision with the door collider keeps the falling lock
            // from being stopped by the door it came off.
            rb_prisonDoor_Lock.isKinematic = false;
            rb_prisonDoor_Lock.velocity = new Vector2(-2f, 3f);
            rb_prisonDoor_Lock.angularVelocity = -15f;
            Physics2D.IgnoreCollision(collider_prisonDoor, collider_prisonDoor_Lock);

            Vector3 prisonDoor_scale = Vector3.one;

            // Both door halves share one scale vector whose y goes from 1 to 0 over one second
            // while x and z stay 1. After the loop, y is forced to 0 and the door collider is
            // turned off so Piku can pass.
            for (float timer = 0f; timer < 1f; timer += Time.deltaTime)
            {
                prisonDoor_scale.y = Mathf.Lerp(1f, 0f, timer / 1f);
                transform_prisonDoor_UP.localScale = transform_prisonDoor_DOWN.localScale = prisonDoor_scale;
                yield return null;
            }

            prisonDoor_scale.y = 0f;
            transform_prisonDoor_UP.localScale = transform_prisonDoor_DOWN.localScale = prisonDoor_scale;

            collider_prisonDoor.enabled = false;

            yield return prison_Worm._WaitForDialogue(dial_worm_camDestroyed6, piku);
            piku.LookStopIntense(prison_Worm);
            prison_Worm.SetDialogues(dial_worm_camDestroyed_reminder);
            prison_Worm.canTalk = true;

            PikuCamera_SinglePlayer.S.TargetToFollow = piku.transform;
            piku.PlayerInput();

            // Once Piku leaves the prison, the worm is set up ahead at the archive department:
            // slower getting up and tracking (0.4), hidden, not dropping down when undetected, and
            // not talkable.
            yield return trigger_afterPrison.WaitUntilInside(piku);

            prison_Worm.GetUpSpeed = 0.4f;
            prison_Worm.targetTrackingSpeed = 0.4f;
            prison_Worm.Teleport(pos_wormBeforeArchDpt, true, false);
            prison_Worm.GetDown();
            prison_Worm.GetDownWhenUndetected = false;
            prison_Worm.canTalk = false;

            // Entering the mid-save trigger moves the story to segment 41, passing true as the
            // second argument.
            yield return trigger_midSave.WaitUntilInside(piku);
            MainStory_Manager.S.StartNewSegment(41, true);
        }

        if (MainStory_Manager.S.CurrentSegment == 41)
        {
            if (!hasBeenSetup)
            {
                hasBeenSetup = true;
            }

            // Repeats the worm setup done at the end of segment 40, so a run that begins directly
            // at 41 finds the worm in the same place and state.
            prison_Worm.GetUpSpeed = 0.4f;
            prison_Worm.targetTrackingSpeed = 0.4f;
            prison_Worm.Teleport(pos_wormBeforeArchDpt, true, false);
            prison_Worm.GetDown();
            prison_Worm.GetDownWhenUndetected = false;
            prison_Worm.canTalk = false;

            yield return trigger_archDpt_start.WaitUntilInside(piku);
            // Piku faces the worm while it rises for its first archive line. The camera then cuts
            // to the second worm, which rises, stares at robotDoor2, shows surprise and hides
            // again before its expression is cleared.
            piku.BehaviorStart_StickToWithOrientation(prison_Worm.bodyTransform);
            prison_Worm.GetUp();
            prison_Worm.LookIntenselyAt(piku);

            yield return prison_Worm._WaitForDialogue(dial_archDpt_worm1, piku);
            prison_Worm.GetDown();

            yield return Yields.WaitForASemiSec;

            PikuCamera_SinglePlayer.S.TargetToFollow = worm_insideArchDpt.bodyTransform;

            yield return Yields.WaitForASec;

            worm_insideArchDpt.GetUp();
            worm_insideArchDpt.LookIntenselyAt(archDpt_robotDoor2);

            yield return Yields.WaitForASec;

            worm_insideArchDpt.Act(expressionEnum.surprised, 0f, false);

            yield return Yields.WaitForASec;
        
            yield return Yields.WaitForAQuarterSec;

            worm_insideArchDpt.LookStopIntense();
            worm_insideArchDpt.GetDown();

            yield return Yields.WaitForASec;
            worm_insideArchDpt.Act(expressionEnum.none, 0f, false);

            // The camera returns to the prison worm for its second line; afterwards the worm keeps
            // a reminder line and can be talked to.
            PikuCamera_SinglePlayer.S.TargetToFollow = prison_Worm.bodyTransform;
            yield return Yields.WaitForASec;

            prison_Worm.GetUp();
            prison_Worm.LookIntenselyAt(piku);

            yield return Yields.WaitForASemiSec;

            yield return prison_Worm._WaitForDialogue(dial_archDpt_worm2, piku);
            prison_Worm.GetDownWhenUndetected = false;
            prison_Worm.SetDialogues(dial_archDpt_wormReminder);
            prison_Worm.canTalk = true;

            piku.PlayerInput();

            PikuCamera_SinglePlayer.S.TargetToFollow = piku.bodyTransform;
            yield return trigger_archDpt_beforeDoor.WaitUntilInside(piku);

            // Piku is held in place with no facing while the two door robots talk; the camera
            // stays on robotDoor1 and Piku's gaze moves to whoever speaks next.
            piku.BehaviorStart_StickTo(direction.none);
            PikuCamera_SinglePlayer.S.TargetToFollow = archDpt_robotDoor1.bodyTransform;
            piku.LookIntenselyAt(archDpt_robotDoor1);

            yield return Yields.WaitForThreeThirdSec;

            // The first three exchanges pass DialMove values, and robotDoor2 is re-pinned with
            // StickTo after each one so it stays put; after the last line it goes back to
            // wandering.
            yield return archDpt_robotDoor1._WaitForDialogue(dial_robot_askDoor1, archDpt_robotDoor2, DialMove.Listener);
            archDpt_robotDoor2.BehaviorStart_StickTo(direction.none);
            piku.LookIntenselyAt(archDpt_robotDoor2);

            yield return archDpt_robotDoor2._WaitForDialogue(dial_robot_askDoor2, archDpt_robotDoor1, DialMove.Talker);
            archDpt_robotDoor2.BehaviorStart_StickTo(direction.none);
            piku.LookIntenselyAt(archDpt_robotDoor1);

            yield return archDpt_robotDoor1._WaitForDialogue(dial_robot_askDoor3, archDpt_robotDoor2, DialMove.Listener);
            archDpt_robotDoor2.BehaviorStart_StickTo(direction.none);

            yield return Yields.WaitForASec;

            piku.LookIntenselyAt(archDpt_robotDoor2);
            yield return archDpt_robotDoor2._WaitForDialogue(dial_robot_askDoor4, archDpt_robotDoor1);

            yield return Yields.WaitForASec;

            piku.LookIntenselyAt(archDpt_robotDoor1);
            yield return archDpt_robotDoor1._WaitForDialogue(dial_robot_askDoor5, archDpt_robotDoor2);

            yield return Yields.WaitForASec;

            piku.LookIntenselyAt(archDpt_robotDoor2);
            yield return archDpt_robotDoor2._WaitForDialogue(dial_robot_askDoor6, archDpt_robotDoor1);

            yield return Yields.WaitForASemiSec;

            piku.LookIntenselyAt(archDpt_robotDoor1);
            yield return archDpt_robotDoor1._WaitForDialogue(dial_robot_askDoor7, archDpt_robotDoor2);
            archDpt_robotDoor2.BehaviorStart_Wander();

            piku.LookStopIntense();
            piku.PlayerInput();
            PikuCamera_SinglePlayer.S.TargetToFollow = piku.bodyTransform;

            yield return trigger_archDpt_afterBrokenDoor.WaitUntilInside(piku);
            // Past the broken door, the second worm surprises Piku (a one-second expression) and
            // says one line with Piku as listener. It hides before control returns and segment 42
            // starts.
            piku.BehaviorStart_StickToWithOrientation(worm_afterBrokenDoor.bodyTransform);
            piku.LookIntenselyAt(worm_afterBrokenDoor);
            piku.Act(expressionEnum.surprised, 1f, true);
            worm_afterBrokenDoor.GetUp();
            worm_afterBrokenDoor.LookIntenselyAt(piku);

            yield return Yields.WaitForASemiSec;

            yield return worm_afterBrokenDoor._WaitForDialogue(dial_archDpt_afterBrokenDoor, piku, DialMove.Listener);
            worm_afterBrokenDoor.GetDown();
            worm_afterBrokenDoor.LookStopIntense();

            yield return Yields.WaitForASec;

            piku.LookStopIntense();
            piku.PlayerInput();

            MainStory_Manager.S.StartNewSegment(42, true);
        }

        if (MainStory_Manager.S.CurrentSegment == 42)
        {
            // The mayor is posed staring at the left robot before the player arrives, so the scene
            // is already set when the trigger fires.
            townMockup_mayor.LookIntenselyAt(townMockup_robotLeft);

            yield return trigger_townMockup.WaitUntilInside(piku);
            piku.BehaviorStart_StickToWithOrientation(townMockup_mayor.bodyTransform);
            piku.LookIntenselyAt(townMockup_mayor);

            // Seven lines in a fixed order: the mayor alternates with the left robot, except for
            // the fourth line, which the right robot speaks to the mayor.
            yield return townMockup_mayor._WaitForDialogue(dial_archDpt_townMockup1, townMockup_robotLeft);
            yield return townMockup_robotLeft._WaitForDialogue(dial_archDpt_townMockup2, townMockup_mayor);
            yield return townMockup_mayor._WaitForDialogue(dial_archDpt_townMockup3, townMockup_robotLeft);
            yield return townMockup_robotRight._WaitForDialogue(dial_archDpt_townMockup4, townMockup_mayor);
            yield return townMockup_mayor._WaitForDialogue(dial_archDpt_townMockup5, townMockup_robotLeft);
            yield return townMockup_robotLeft._WaitForDialogue(dial_archDpt_townMockup6, townMockup_mayor);
            yield return townMockup_mayor._WaitForDialogue(dial_archDpt_townMockup7, townMockup_robotLeft);

            townMockup_mayor.LookIntenselyAt(townMockup_robotRight);
            // Groups the three mockup characters with robotRight first. Only robotRight gets a
            // walk target, and the group handle is kept so it can be killed once they are out of
            // sight.
            FollowersManager.FollowersGroup group = FollowersManager.S.StartFollowing(townMockup_robotRight, townMockup_mayor, townMockup_robotLeft);
            townMockup_robotRight.WalkTo(townMockup_awayPos, direction.none);

            // Waits until the left robot's bounds leave the camera view. Then it ends the group,
            // removes the fake ground collider and disables all three characters before returning
            // control.
            while (LevelSpecific.S.PikuCam.IsVisible(townMockup_robotLeft.bodyBounds))
                yield return null;

            group.Kill();
            townMockup_fakeGroundCollider.enabled = false;

            townMockup_mayor.Disable();
            townMockup_robotLeft.Disable();
            townMockup_robotRight.Disable();
            piku.LookStopIntense();
            piku.PlayerInput();
        }
        // Reached after whichever block ran, and also when the segment matched none of them.
        eventScript_part2.StartEvent();
    }
}

/*
 * Runs a mountain-village story sequence as one coroutine, branching on MainStory_Manager's
 * current segment. In segment 2, two villagers talk in a field, spot piku, and knock it into a
 * cage, followed by a tower cutscene that ends with piku being freed. Segment 3 waits for the
 * bridge repair, and segment 4 plays two villagers' reactions once the bridge is crossed. Each
 * segment block ends with StartNewSegment for the next number, and the checks are separate ifs
 * rather than else-ifs, so later blocks are tested in the same run. HasSetupSceneOnStart makes
 * sure the house locking and poster hiding happen only once, whichever segment the scene is loaded
 * at.
 */
using Pikuniku;
using Pikuniku.Event;
using System.Collections;
using UnityEngine;

/// <summary>
/// Scene event whose EventsCoroutine owns the whole sequence; the inspector fields below are the
/// scene objects it moves, waits on, or switches on and off.
/// </summary>
public class Event_MountainVillage_Beast : EventScript
{
    /// <summary>
    /// Player character: the cutscenes take control of it and hand it back with PlayerInput at each
    /// point where the player may move.
    /// </summary>
    public Piku piku;

    /// <summary>
    /// Trigger waited on with WaitUntilInside(piku) to start the field scene.
    /// </summary>
    public EventTrigger Trigger_OnBridge;
    /// <summary>
    /// Reaching this trigger registers CamBounds_Field and starts the villagers' stealth
    /// conversation.
    /// </summary>
    public EventTrigger Trigger_InField;
    /// <summary>
    /// Entering this trigger after the villagers leave starts the panic and capture part.
    /// </summary>
    public EventTrigger Trigger_Detected;
    /// <summary>
    /// Waited on in segment 4 before the after-bridge reactions play.
    /// </summary>
    public EventTrigger Trigger_DoneBridge;

    /// <summary>
    /// Broken once piku stands on the bridge trigger while walking.
    /// </summary>
    public PhysicLine FirstBridge;

    /// <summary>
    /// The two field villagers: FirstNPC is the one kicked into piku, SecondNPC does the kicking.
    /// </summary>
    public Villager FirstNPC;
    public Villager SecondNPC;

    public Transform NearField_Pos1;
    public Transform NearField_Pos2;

    public Transform InTheField_Pos;
    public Transform Away_Pos;
    public Transform ChillPos1;
    public Transform ChillPos2;

    /// <summary>
    /// Enabled at the start of segment 2 and registered on the camera once piku enters the field.
    /// </summary>
    public CamBounds CamBounds_Field;
    public CamBounds CamBounds_Cage;

    public Transform LookObj;
    public Transform FarAwaypos;

    public Transform Cage_TpPoint;
    public Collider2D Cage_Lock;

    /// <summary>
    /// Enabled right after the kick; its isDone flag is one of the two ways the wait for the
    /// villager's jump ends.
    /// </summary>
    public RbFollowPath rbFollow_KickJump;

    /// <summary>
    /// Polled through hasBeenRepaired during segment 3, and its flyTarget is what the helper fly
    /// tracks.
    /// </summary>
    public MountainVillage_BridgeSpider BridgeAndSpider;
    public Transform TP_FindAWayOut;
    public Transform TP_Where;
    public Transform TP_RepairBridge;

    /// <summary>
    /// Its kickedCount is snapshotted before the tower villager kicks it, so a change shows the
    /// kick has landed.
    /// </summary>
    public KickModule cageKickModule;

    /// <summary>
    /// Set only after the whole capture sequence has finished.
    /// </summary>
    public SaveBool hasBeenCaptured_saveBool;

    [Header("PART 2")]
    public GameObject VillagerTower_Wrapper;
    /// <summary>
    /// Indexed directly with 0 through 4 in the cutscene, so it needs at least five entries; entry
    /// 4 leads the talk.
    /// </summary>
    public Villager[] VillagersInTower;
    public GameObject NormalVillagersWrapper;
    /// <summary>
    /// Every entry gets canTalk set to true before and after the bridge repair.
    /// </summary>
    public Villager[] OutsideVillagers;

    public Villager Villager_Painter;
    public Villager Villager_Irene;
    public Villager Villager_Shop;
    public Villager Villager_SurpriseAfterBridge;
    public Villager Villager_IreneAfterBridge;

    /// <summary>
    /// Disabled when the cage is kicked so piku can leave.
    /// </summary>
    public Collider2D cageCollider;
    /// <summary>
    /// Both traps are swung open together and then put back to their saved angles once the screen
    /// is closed.
    /// </summary>
    public Transform Cage_TrapL, Cage_TrapR;

    public Transform DoneBridge_Pos;

    /// <summary>
    /// Tracks piku toward the bridge's fly target during segment 3 and stops once the bridge is
    /// repaired.
    /// </summary>
    public HelpFly helpFlyBridge;

    /// <summary>
    /// All houses stay locked with dial_HouseClosed until the coroutine reaches its end.
    /// </summary>
    public House[] Houses;
    public House House_Irene;

    public Event_MountainVillage_Painter painterEvent;

    public SimpleAudioSource Music_Panic;
    public SimpleAudioSource Music_Cage;

    public SFX_Object SFX_CageKicked;
    public SFX_Object SFX_ConstructCage;

    /// <summary>
    /// Hidden whenever the story is at segment 11 or earlier when the event starts.
    /// </summary>
    public GameObject CoinsWrapper;

    public GameObject baskickPoster;

    /// <summary>
    /// Destroyed once the coroutine reaches its end.
    /// </summary>
    public CamBounds bridgeCamBounds;

    /// <summary>
    /// Dialogue keys looked up as scene-specific entries; the numbered names only loosely follow
    /// the order in which they are played.
    /// </summary>
    private static readonly dialogueSegment dial1 = new dialogueSegment("stealthVillager1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial2 = new dialogueSegment("stealthVillager2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial3 = new dialogueSegment("stealthVillager3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial4 = new dialogueSegment("stealthVillager4", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial4_1 = new dialogueSegment("stealthVillager4.1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial5 = new dialogueSegment("stealthVillager5", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial6 = new dialogueSegment("stealthVillager6", dialogueType.SceneSpecific);

    private static readonly dialogueSegment afraidDial1 = new dialogueSegment("afraidVillager1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment afraidDial2 = new dialogueSegment("afraidVillager2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment afraidDial3 = new dialogueSegment("afraidVillager3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment afraidDial4 = new dialogueSegment("afraidVillager4", dialogueType.SceneSpecific);

    private static readonly dialogueSegment afraidDialFinal = new dialogueSegment("afraidVillagerFinal", dialogueType.SceneSpecific);

    private static readonly dialogueSegment cineBeast1 = new dialogueSegment("beastCine1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast2 = new dialogueSegment("beastCine2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast1_1 = new dialogueSegment("beastCine2.1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast1_2 = new dialogueSegment("beastCine2.2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast3 = new dialogueSegment("beastCine3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast4 = new dialogueSegment("beastCine4", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast5 = new dialogueSegment("beastCine5", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast6 = new dialogueSegment("beastCine6", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast7 = new dialogueSegment("beastCine7", dialogueType.SceneSpecific);

    private static readonly dialogueSegment cineBeast_NoSense = new dialogueSegment("beastNoSense1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast_NoSense2 = new dialogueSegment("beastNoSense1.1", dialogueType.SceneSpecific);

    private static readonly dialogueSegment cineBeast8 = new dialogueSegment("beastCine8", dialogueType.SceneSpecific);

    private static readonly dialogueSegment cineBeast9 = new dialogueSegment("beastCine9", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast10 = new dialogueSegment("beastCine10", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast11 = new dialogueSegment("beastCine11", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast12 = new dialogueSegment("beastCine12", dialogueType.SceneSpecific);
    private static readonly dialogueSegment cineBeast14 = new dialogueSegment("beastCine14", dialogueType.SceneSpecific);

    private static readonly dialogueSegment cineBeastAskFix = new dialogueSegment("beastCine12R", dialogueType.SceneSpecific);

    private static readonly dialogueSegment dial_HouseClosed = new dialogueSegment("villagerDontEnter", dialogueType.SceneSpecific);

    private static readonly dialogueSegment dial_SurpriseAfterBridge = new dialogueSegment("villagerEndBridge1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_EndBridge = new dialogueSegment("villagerEndBridge2", dialogueType.SceneSpecific);

    /// <summary>
    /// Runs once and plays every segment from the current one onward in sequence. Each wait is
    /// either a yield on a helper coroutine or a frame-by-frame poll of a flag or count. The final
    /// block always runs when the coroutine gets past the segment checks, so a scene loaded at
    /// segment 5 or later goes straight to the unlocked-village state.
    /// </summary>
    public override IEnumerator EventsCoroutine()
    {
        // Set by the first block that locks the houses and hides the poster, so later blocks skip
        // doing it again.
        bool HasSetupSceneOnStart = false;

        if (MainStory_Manager.S.CurrentSegment <= 11)
        {
            CoinsWrapper.SetActive(false);
        }

        // A fresh save is promoted to segment 2 here, so the segment 2 block below runs in the
        // same pass.
        if (MainStory_Manager.S.CurrentSegment <= 1)
        {
            MainStory_Manager.S.StartNewSegment(2, true);

            for (int i = 0; i < Houses.Length; i++)
            {
                Houses[i].Lock(dial_HouseClosed);
            }

            baskickPoster.SetActive(false);

            HasSetupSceneOnStart = true;
        }

        if (MainStory_Manager.S.CurrentSegment == 2)
        {
            // Only true when the scene was loaded directly at segment 2.
            if (HasSetupSceneOnStart == false)
            {
                for (int i = 0; i < Houses.Length; i++)
                {
                    Houses[i].Lock(dial_HouseClosed);
                }

                baskickPoster.SetActive(false);
            }

            NormalVillagersWrapper.SetActive(false);
            CamBounds_Field.enabled = true;
            HasSetupSceneOnStart = true;

            yield return Trigger_OnBridge.WaitUntilInside(piku);

            // The bridge breaks only once piku is in the Walk movement state, not just when it is
            // anywhere inside the trigger.
            while (piku.state_Movement != NPC.movementEnum.Walk)
            {
                yield return null;
            }

            FirstBridge.Break();
            FirstNPC.Enable();
            SecondNPC.Enable();

            yield return Trigger_InField.WaitUntilInside(piku);
            LevelSpecific.S.PikuCam.RegisterCamBounds(CamBounds_Field);

            // Lowers piku by 0.75 for the field scene; Reset_BodyHeight undoes this before control
            // is given back.
            piku.height -= 0.75f;
            piku.WalkTo(InTheField_Pos, direction.right);
            FirstNPC.WalkTo(NearField_Pos1, direction.left);
            SecondNPC.BehaviorStart_Follow(FirstNPC);

            FirstNPC.LookIntenselyAt(LookObj);
            SecondNPC.LookIntenselyAt(LookObj);
            piku.LookIntenselyAt(FirstNPC);

            // Both villagers must reach their targets before the dialogue starts; SecondNPC
            // follows FirstNPC, so it is checked second.
            while (FirstNPC.onTarget == false)
            {
                yield return null;
            }

            while (SecondNPC.onTarget == false)
            {
                yield return null;
            }

            yield return Yields.WaitForASec;
            yield return FirstNPC._WaitForDialogue(dial1, SecondNPC, DialMove.NoneAndNoDirection);

            FirstNPC.BehaviorStart_StickTo(direction.right);
            SecondNPC.BehaviorStart_StickTo(direction.left);

            FirstNPC.LookIntenselyAt(SecondNPC);
            SecondNPC.LookIntenselyAt(FirstNPC);

            yield return SecondNPC._WaitForDialogue(dial2, FirstNPC);
            yield return FirstNPC._WaitForDialogue(dial3, SecondNPC);

            yield return Yields.WaitForASec;

            yield return SecondNPC._WaitForDialogue(dial4, FirstNPC);

            yield return Yields.WaitForASec;
            FirstNPC.Act(expressionEnum.surprised);
            FirstNPC.Jump(1f);
            FirstNPC.FX_Shake(0.075f, 0.075f, 0f);

            SecondNPC.FX_PunchScale(Vector2.up * 0.25f, 0.2f);
            SecondNPC.FX_Shake(0.075f, 0.075f, 0.25f);

            // Launched directly rather than through _WaitForDialogue, so the surprise jump and
            // shakes set just above keep playing during the line; the loop below waits until the
            // dialogue manager stops playing.
            DialogueManager.S.LaunchDialogue(dial4_1, SecondNPC.dialogueModule, FirstNPC);

            while (DialogueManager.S.isPlaying == true)
            {
                yield return null;
            }

            // The shake was started with a zero duration, so it is stopped explicitly here.
            FirstNPC.FX_KillShake();
            FirstNPC.Act(expressionEnum.passive);

            yield return FirstNPC._WaitForDialogue(dial5, SecondNPC);
            yield return SecondNPC._WaitForDialogue(dial6, FirstNPC);

            FirstNPC.LookStopAll();
            SecondNPC.LookStopAll();
            SecondNPC.WalkTo(Away_Pos, direction.right);
            FirstNPC.BehaviorStart_Follow(SecondNPC);

            // Waits until each villager's bounds, legs included, have left the camera before
            // teleporting them, so the jump is never seen.
            while (LevelSpecific.S.PikuCam.Contains(SecondNPC.BoundsWithLegs))
            {
                yield return null;
            }

            while (LevelSpecific.S.PikuCam.Contains(FirstNPC.BoundsWithLegs))
            {
                yield return null;
            }

            SecondNPC.Teleport(ChillPos2.position);
            FirstNPC.Teleport(ChillPos1.position);

            // Walking to the spot they were just placed on keeps them standing at the chill
            // positions.
            SecondNPC.WalkTo(ChillPos2.position, direction.right);
            FirstNPC.WalkTo(ChillPos1.position, direction.right);

            piku.LookStopAll();
            piku.PlayerInput();
            piku.Reset_BodyHeight();
            LevelSpecific.S.PikuCam.UnregisterCamBounds(CamBounds_Field);

            // World music is paused with 4 as the argument so the panic music can take over later.
            GameManager.SoundSystem.WorldMusic.Pause(4f);

            yield return Trigger_Detected.WaitUntilInside(piku);

            Music_Panic.Play(0f);
            CamBounds_Field.enabled = false;

            piku.BehaviorStart_StickTo(direction.right);
            piku.LookIntenselyAt(FirstNPC);
            FirstNPC.BehaviorStart_StickTo(direction.left);
            SecondNPC.BehaviorStart_StickTo(direction.left);

            FirstNPC.FX_Shake(0.05f, 0.05f, 0f);
            SecondNPC.FX_Shake(0.05f, 0.05f, 0f);

            FirstNPC.Act(expressionEnum.surprised);
            SecondNPC.Act(expressionEnum.surprised);
            FirstNPC.LookIntenselyAt(piku);
            SecondNPC.LookIntenselyAt(piku);

            piku.Act(expressionEnum.surprised, 0.5f);
            piku.FX_Shake(0.075f, 0.075f, 0.5f);

            yield return FirstNPC._WaitForDialogue(afraidDial1, piku, DialMove.NoneAndNoDirection);
            yield return SecondNPC._WaitForDialogue(afraidDial2, piku, DialMove.NoneAndNoDirection);
            yield return FirstNPC._WaitForDialogue(afraidDial3, piku, DialMove.NoneAndNoDirection);
            yield return SecondNPC._WaitForDialogue(afraidDial4, piku, DialMove.NoneAndNoDirection);

            yield return Yields.WaitForASemiSec;

            // Snapshot of FirstNPC's kick count; the loop ends on the first frame the count
            // differs, meaning SecondNPC's kick has landed.
            int kickCountTemp = FirstNPC.kickCount;
            SecondNPC.Kick(FirstNPC.kickModule);

            while (FirstNPC.kickCount == kickCountTemp)
            {
                yield return null;
            }

            piku.Act(expressionEnum.surprised);
            // Aims the kicked villager at piku's body position as it was when the kick landed.
            FirstNPC.WalkTo(piku.bodyRb.position, direction.left);
            FirstNPC.Jump(2f);
            rbFollow_KickJump.enabled = true;
            FirstNPC.forceOrientation = direction.none;

            DialogueManager.S.LaunchDialogue(afraidDialFinal, FirstNPC.dialogueModule, piku, DialMove.NoneAndNoDirection);

            // Ends on whichever happens first: the follow path finishing or the villager's
            // collider touching piku's.
            while (rbFollow_KickJump.isDone == false && FirstNPC.bodyCollider.IsTouching(piku.bodyCollider) == false)
            {
                yield return null;
            }

            Music_Panic.Stop(0.5f);

            TransitionModule.S.Close(0.5f, TransitionModule.S.TFX_HorizontalDoors);

            // The cage is built only once the doors transition has fully closed, so the teleport
            // happens off screen.
            while (TransitionModule.S.isPlaying == true)
            {
                yield return null;
            }

            GameManager.SoundSystem.PlayW_SFX(SFX_ConstructCage);
            piku.Act();
            LevelSpecific.S.PikuCam.RegisterCamBounds(CamBounds_Cage);

            // WalkTo, then a frame, then the teleport, then a frame, then WalkTo on the same
            // transform; this leaves piku both placed at and targeting the cage point.
            piku.WalkTo(Cage_TpPoint.position, direction.left);

            yield return null;

            piku.Teleport(Cage_TpPoint.position, true, true);

            yield return null;

            piku.WalkTo(Cage_TpPoint, direction.left);
            piku.LookStopAll();
            FirstNPC.Disable();
            SecondNPC.Disable();

            yield return Yields.WaitForASec;

            // The tower villagers appear while the screen is still closed; the circle transition
            // opens two seconds later.
            VillagerTower_Wrapper.SetActive(true);
            piku.Act();

            yield return Yields.WaitForASec;
            yield return Yields.WaitForASec;

            TransitionModule.S.Open(1f, TransitionModule.S.TFX_Circle);

            Music_Cage.Play();

            yield return Yields.WaitForASec;
            yield return Yields.WaitForASec;

            for (int i = 0; i < VillagersInTower.Length; i++)
            {
                VillagersInTower[i].Act(expressionEnum.surprised);
                VillagersInTower[i].LookIntenselyAt(piku);
            }

            // Run right after the tower villagers are set up, while the screen is opening.
            SleepersManager.S.CheckSleepers();

            piku.BehaviorStart_StickTo(direction.left);
            // Entry 4 speaks first and last in the cutscene, so piku faces it.
            piku.LookIntenselyAt(VillagersInTower[4]);
            piku.Act();

            yield return VillagersInTower[4]._WaitForDialogue(cineBeast1, piku, DialMove.NoneAndNoDirection);

            VillagersInTower[0].FX_Shake(0.075f, 0.075f, 0.5f);
            yield return VillagersInTower[0]._WaitForDialogue(cineBeast2, piku, DialMove.NoneAndNoDirection);

            VillagersInTower[3].FX_Shake(0.075f, 0.075f, 0.5f);
            yield return VillagersInTower[3]._WaitForDialogue(cineBeast1_1, piku, DialMove.NoneAndNoDirection);

            VillagersInTower[1].FX_Shake(0.075f, 0.075f, 0.5f);
            yield return VillagersInTower[1]._WaitForDialogue(cineBeast1_2, piku, DialMove.NoneAndNoDirection);

            yield return Yields.WaitForASec;
            VillagersInTower[4].Act();

            yield return Yields.WaitForASec;
            yield return VillagersInTower[4]._WaitForDialogue(cineBeast3, piku, DialMove.NoneAndNoDirection);

            yield return Yields.WaitForASec;
            VillagersInTower[0].Act();
            yield return VillagersInTower[0]._WaitForDialogue(cineBeast4, piku, DialMove.NoneAndNoDirection);

            VillagersInTower[3].Act();
            yield return VillagersInTower[3]._WaitForDialogue(cineBeast5, piku, DialMove.NoneAndNoDirection);

            yield return VillagersInTower[1]._WaitForDialogue(cineBeast6, piku, DialMove.NoneAndNoDirection);
            yield return VillagersInTower[4]._WaitForDialogue(cineBeast7, piku, DialMove.NoneAndNoDirection);

            yield return Yields.WaitForASec;
            yield return Yields.WaitForASec;

            VillagersInTower[1].Act();
            yield return VillagersInTower[1]._WaitForDialogue(cineBeast_NoSense, piku, DialMove.NoneAndNoDirection);

            VillagersInTower[2].Act();
            yield return VillagersInTower[2]._WaitForDialogue(cineBeast_NoSense2, piku, DialMove.NoneAndNoDirection);

            yield return VillagersInTower[4]._WaitForDialogue(cineBeast8, piku, DialMove.NoneAndNoDirection);

            yield return Yields.WaitForASec;
            yield return Yields.WaitForASec;

            yield return VillagersInTower[0]._WaitForDialogue(cineBeast9, piku, DialMove.NoneAndNoDirection);
            yield return VillagersInTower[2]._WaitForDialogue(cineBeast10, piku, DialMove.NoneAndNoDirection);
            yield return VillagersInTower[1]._WaitForDialogue(cineBeast11, piku, DialMove.NoneAndNoDirection);
            yield return VillagersInTower[4]._WaitForDialogue(cineBeast12, piku, DialMove.NoneAndNoDirection);

            // A choice of 1 hands control back to the player, and every six seconds entry 4 asks
            // again until the player picks choice 0. Any other choice goes straight on to the cage
            // kick.
            if (DialogueManager.S.LastChoice == 1)
            {
                bool Willing = false;

                piku.PlayerInput();

                while (!Willing)
                {
                    yield return Yields.WaitFor5Secs;
                    yield return Yields.WaitForASec;
                    yield return VillagersInTower[4]._WaitForDialogue(cineBeastAskFix, piku);
                    Willing = DialogueManager.S.LastChoice == 0;
                }
            }

            // Takes control away from the player again before the cage is opened.
            piku.BehaviorStart_StickTo(direction.left);

            yield return Yields.WaitForASec;

            // Same snapshot pattern as the field kick: the loop waits until the cage kick module
            // counts a new kick.
            int cageKick = cageKickModule.kickedCount;
            VillagersInTower[4].Kick(cageKickModule);

            while (cageKick == cageKickModule.kickedCount)
            {
                yield return null;
            }

            GameManager.SoundSystem.PlayW_SFX(SFX_CageKicked, Cage_TpPoint.position);
            cageCollider.enabled = false;

            // Progress is 1 minus the remaining fraction and goes from 0 to 1 over half a second.
            // For example, with 0.375 left, progress is 1 - 0.75 = 0.25, and that value is eased
            // with a bounce before lerping each trap from its start angle toward -180 degrees.
            float fullDuration = 0.5f;
            float currentDuration = fullDuration;

            // Starting angles are kept so the traps can be reset after the screen closes.
            float trapLAngle = Cage_TrapL.localEulerAngles.z;
            float trapRAngle = Cage_TrapR.localEulerAngles.z;

            while (currentDuration > 0f)
            {
                Cage_TrapL.localEulerAngles = Vector3.forward * Mathf.LerpAngle(trapLAngle, -180f, EasingFunction.EaseOutBounce(0f, 1f, 1f - (currentDuration / fullDuration)));
                Cage_TrapR.localEulerAngles = Vector3.forward * Mathf.LerpAngle(trapRAngle, -180f, EasingFunction.EaseOutBounce(0f, 1f, 1f - (currentDuration / fullDuration)));

                // MoveTowards by the frame time never overshoots below zero, so the loop ends
                // exactly when the time reaches 0.
                currentDuration = Mathf.MoveTowards(currentDuration, 0f, Time.deltaTime);

                yield return null;
            }

            // The closing line waits until piku is standing up again after the fall out of the
            // cage.
            while (!piku.isStandingUp)
            {
                yield return null;
            }

            yield return VillagersInTower[4]._WaitForDialogue(cineBeast14, piku, DialMove.NoneAndNoDirection);
            yield return Yields.WaitForASec;

            Music_Cage.Stop(1.45f);

            TransitionModule.S.Close(1f, TransitionModule.S.GetTransition(TransitionType.CIRCLE));

            while (TransitionModule.S.isPlaying == true)
            {
                yield return null;
            }

            LevelSpecific.S.PikuCam.RegisterCamBounds(null);

            // Traps are restored while the screen is closed, so the cage looks as it did before
            // for any later use.
            Cage_TrapL.localEulerAngles = Vector3.forward * trapLAngle;
            Cage_TrapR.localEulerAngles = Vector3.forward * trapRAngle;

            VillagerTower_Wrapper.SetActive(false);
            NormalVillagersWrapper.SetActive(true);

            CamBounds_Field.enabled = false;
            piku.LookStopAll();

            yield return Yields.WaitForASec;

            GameManager.SoundSystem.WorldMusic.StopTrack();
            TransitionModule.S.Open(1f, TransitionModule.S.GetTransition(TransitionType.CIRCLE));

            yield return Yields.WaitForASemiSec;

            // Control, the save flag, and the new segment are all set after the reopen has
            // started, so the capture counts as done only once the whole cutscene has played.
            piku.PlayerInput();
            hasBeenCaptured_saveBool.Set();
            MainStory_Manager.S.StartNewSegment(3);

            GameManager.SoundSystem.WorldMusic.Resume();
        }

        // Reached either directly from a save or after segment 2 in the same run. The bridge's
        // Setup_HasToRepairBridge is called only in the second case, when the setup flag is
        // already set.
        if (MainStory_Manager.S.CurrentSegment == 3)
        {
            if (HasSetupSceneOnStart == false)
            {
                for (int i = 0; i < Houses.Length; i++)
                {
                    Houses[i].Lock(dial_HouseClosed);
                }

                NormalVillagersWrapper.SetActive(true);
                HasSetupSceneOnStart = true;
                baskickPoster.SetActive(false);
            }

            else
            {
                BridgeAndSpider.Setup_HasToRepairBridge();
            }

            // The helper fly is started before the wait and stopped right after the repair, so it
            // is active only while the bridge is broken.
            helpFlyBridge.StartTracking(piku, BridgeAndSpider.flyTarget);

            SetVillagerDialoguesBefBridge();

            // Polled every frame; there is no timeout, so the coroutine stays here until
            // BridgeAndSpider reports the repair.
            while (BridgeAndSpider.hasBeenRepaired == false)
            {
                yield return null;
            }

            helpFlyBridge.StopTracking();
            MainStory_Manager.S.StartNewSegment(4);
        }

        if (MainStory_Manager.S.CurrentSegment == 4)
        {
            if (HasSetupSceneOnStart == false)
            {
                for (int i = 0; i < Houses.Length; i++)
                {
                    Houses[i].Lock(dial_HouseClosed);
                }

                HasSetupSceneOnStart = true;
                baskickPoster.SetActive(false);
            }

            // Enabled before the trigger wait so this villager is already standing there when piku
            // arrives.
            Villager_SurpriseAfterBridge.Enable();

            yield return Trigger_DoneBridge.WaitUntilInside(piku);

            piku.BehaviorStart_StickTo(direction.right);

            Villager_SurpriseAfterBridge.Act(expressionEnum.surprised);
            yield return Villager_SurpriseAfterBridge._WaitForDialogue(dial_SurpriseAfterBridge, piku);

            Villager_SurpriseAfterBridge.WalkTo(FarAwaypos, direction.right);

            // Disabled only once fully out of camera, then Irene is enabled to come in.
            while (LevelSpecific.S.PikuCam.Contains(Villager_SurpriseAfterBridge.BoundsWithLegs))
            {
                yield return null;
            }

            Villager_SurpriseAfterBridge.Disable();
            Villager_IreneAfterBridge.Enable();

            // One frame passes after Enable before WalkTo is issued.
            yield return null;

            // The dialogue waits for onTarget, so Irene speaks only after reaching DoneBridge_Pos.
            Villager_IreneAfterBridge.WalkTo(DoneBridge_Pos, direction.left);

            while (Villager_IreneAfterBridge.onTarget == false)
            {
                yield return null;
            }

            yield return Villager_IreneAfterBridge._WaitForDialogue(dial_EndBridge, piku);

            Villager_IreneAfterBridge.WalkTo(FarAwaypos, direction.right);

            while (LevelSpecific.S.PikuCam.Contains(Villager_IreneAfterBridge.BoundsWithLegs))
            {
                yield return null;
            }

            Villager_IreneAfterBridge.Disable();

            // Control returns to the player before segment 5 starts; the shared ending below runs
            // right after.
            piku.PlayerInput();
            MainStory_Manager.S.StartNewSegment(5);
        }

        // Reached after segment 4 finishes and also on any load past segment 4. It opens the
        // village: the bridge camera bounds are removed, the poster is shown, every house is
        // unlocked, and the painter event starts.
        Destroy(bridgeCamBounds);
        baskickPoster.SetActive(true);

        for (int i = 0; i < Houses.Length; i++)
        {
            Houses[i].Unlock();
        }

        SetVillagerDialoguesAfterBridge();
        painterEvent.StartEvent();
    }

    /// <summary>
    /// Shows the normal villagers and enables their talk, the same state the segment 3 block sets
    /// up when loaded directly.
    /// </summary>
    void Setup_HasToRepairBridge()
    {
        NormalVillagersWrapper.SetActive(true);
        SetVillagerDialoguesBefBridge();
    }

    /// <summary>
    /// Sets canTalk to true on every outside villager; an empty array leaves nothing to change.
    /// </summary>
    void SetVillagerDialoguesBefBridge()
    {
        for (int i = 0; i < OutsideVillagers.Length; i++)
        {
            OutsideVillagers[i].canTalk = true;
        }
    }

    /// <summary>
    /// Run at the end of the sequence and sets canTalk to true on every outside villager.
    /// </summary>
    void SetVillagerDialoguesAfterBridge()
    {
        for (int i = 0; i < OutsideVillagers.Length; i++)
        {
            OutsideVillagers[i].canTalk = true;
        }
    }
}

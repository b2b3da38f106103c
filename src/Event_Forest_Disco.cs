/*
 * Runs a disco level's scripted story, choosing its behaviour from MainStory_Manager's current
 * segment. Segments up to 18 wait for a pair of glasses to be bought, then for a passed bouncer
 * scan, then play the in-club conversation and start segment 19. Segment 19 arms reminder
 * dialogues and the dancing robot's challenge, and segment 20 swaps in the broken robot, hands
 * over the magnetic card and starts segment 21. _BouncerDialogue runs as the entrance robot's
 * custom dialogue and reports success through bouncerIsDone, which EventsCoroutine polls. The
 * local hasBeenSetup lets later blocks skip one-time setup when an earlier block in the same run
 * already did it.
 */
using System.Collections;
using UnityEngine;
using Pikuniku.Event;

public class Event_Forest_Disco : EventScript
{
    #region Reference to Dialogue

    /// <summary>
    /// Each segment names a dialogue entry by key, loaded as SceneSpecific; the fields are static,
    /// so every instance of this event shares them.
    /// </summary>
    private static readonly dialogueSegment dial_Bouncer1 =
        new dialogueSegment("bouncerFirst", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_DontMove1 =
        new dialogueSegment("bouncerFirst_DontMove", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_DontMove2 =
        new dialogueSegment("bouncerFirst_DontMove2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_DontMove3 =
        new dialogueSegment("bouncerFirst_DontMove3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_DontMoveFinal =
        new dialogueSegment("bouncerFirst_DontMove4", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_Computing1 =
        new dialogueSegment("bouncerFirst_Computing1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_Computing2 =
        new dialogueSegment("bouncerFirst_Computing2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_Fail =
        new dialogueSegment("bouncerFirst_Fail", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_Success =
        new dialogueSegment("bouncerFirst_Success", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Bouncer_Done =
        new dialogueSegment("bouncer_Done", dialogueType.SceneSpecific);




    private static readonly dialogueSegment dial_InDisco1 =
        new dialogueSegment("club_resistance1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco2 =
        new dialogueSegment("club_resistance2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco3 =
        new dialogueSegment("club_resistance3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco4 =
        new dialogueSegment("club_resistance4", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco5 =
        new dialogueSegment("club_resistance5", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco6 =
        new dialogueSegment("club_resistance6", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco7 =
        new dialogueSegment("club_resistance7", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco8 =
        new dialogueSegment("club_resistance8", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco9 =
        new dialogueSegment("club_resistance9", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco10 =
        new dialogueSegment("club_resistance10", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco11 =
        new dialogueSegment("club_resistance11", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_InDisco12 =
        new dialogueSegment("club_resistance12", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Reminder1 =
        new dialogueSegment("club_resistanceReminder1", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Reminder2 =
        new dialogueSegment("club_resistanceReminder2", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_Reminder3 =
        new dialogueSegment("club_resistanceReminder3", dialogueType.SceneSpecific);
    private static readonly dialogueSegment dial_DanceKing_Ask =
        new dialogueSegment("robotKing1", dialogueType.SceneSpecific);


    private static readonly dialogueSegment dial_RobotBeat =
        new dialogueSegment("robotKingBeat", dialogueType.SceneSpecific);

    private static readonly dialogueSegment dial_AfterRobotVillager =
        new dialogueSegment("club_resistance_AfterRobot", dialogueType.SceneSpecific);

    #endregion

    [Header("PART 1: Bouncer robot")]
    /// <summary> The NPC in charge of the beginning of this level. </summary>
    public MayorRobot Robot_Entrance;
    /// <summary>
    /// Scan ray shown during the bouncer check; Open takes -1 or +1 to point it toward the side
    /// where the listener stands.
    /// </summary>
    public Forest_RobotCheckRay RobotCheckRay;
    public Door Door_Disco;
    public BuyableObject Buyable_Sunglasses;
    public BuyableObject Buyable_XrayGlasses;
    public HatSO Hat_Sunglasses;
    public HatSO Hat_XrayGlasses;
    public Transform Pos_BouncerIniPos;
    public Transform Pos_BouncerDonePos_L;
    public Transform Pos_BouncerDonePos_R;

    [Header("PART 2: In the club")]
    public EventTrigger Trigger_InsideClub;
    public Transform Pos_PikuInClub;
    public Villager VillagerResistance1;
    public Villager VillagerResistance2;
    public Villager VillagerResistance3;
    public MayorRobot Robot_Dancing; public MayorRobot Robot_Broken;
    public Transform Pos_VillagerAfterRobot;
    public Transform Pos_DiscoFarAway;
    public House house_disco;
    public Villager DancingVillager_ToRemove;

    /// <summary>
    /// Scene loaded by _DancerDialogue when the player accepts the dance challenge.
    /// </summary>
    public SceneSO Scene_DanceBattle;

    public EventTrigger Trigger_AfterRobot;

    /// <summary>
    /// Item granted with an animation near the end of segment 20.
    /// </summary>
    public Inventory_Object Object_MagneticCard;

    public SFX_Object SFX_Scan;
    public SFX_Object SFX_ScanSuccess;
    public SFX_Object SFX_ScanFail;

    /// <summary>
    /// Set only by _BouncerDialogue after a passed scan while wearing either pair of glasses;
    /// EventsCoroutine waits on it before opening the door.
    /// </summary>
    bool bouncerIsDone;


    public Piku piku;

    public override IEnumerator EventsCoroutine()
    {  
        bool hasBeenSetup = false;
        // Taken together, the three tests admit every segment up to and including 18.
        if (MainStory_Manager.S.CurrentSegment <= 16 || MainStory_Manager.S.CurrentSegment == 17 || MainStory_Manager.S.CurrentSegment == 18)
        {
            // hasBeenSetup is still false at this point, so this setup runs every time the block
            // is entered: the door is locked and the bouncer gets its scanning dialogue.
            if (!hasBeenSetup)
            {
                Door_Disco.actionModule.enabled = false;
                Robot_Entrance.dialogueModule.customCoroutineDial = _BouncerDialogue;
                Robot_Entrance.canTalk = true;
                Robot_Entrance.WalkTo(Pos_BouncerIniPos, direction.none);

                hasBeenSetup = true;
            }
            //Wait untill Pikku has bought one of the 2 glasses.
            while (!Buyable_Sunglasses.hasBeenBought && !Buyable_XrayGlasses.hasBeenBought) { yield return true; }
            // Lets the inventory's add-object sequence finish before the segment moves on.
            while (InventoryManager.S.isAddingObject) { yield return null; }
            // Segment 17 is only reached through a failed hat check in _BouncerDialogue at segment
            // 16. Buying glasses then moves it to 18, while at segment 16 the purchase leaves the
            // segment unchanged.
            if(MainStory_Manager.S.CurrentSegment == 17)
            {
                MainStory_Manager.S.StartNewSegment(18);
            }
            // Polled once per frame until _BouncerDialogue reports a passed scan.
            while (!bouncerIsDone) { yield return null; }

            // This is when the Bouncer is done.
            piku.BehaviorStart_StickToWithOrientation(Robot_Entrance.bodyTransform);
            Robot_Entrance.canTalk = true;
            Robot_Entrance.SetDialogues(dial_Bouncer_Done);
            // Picks the side from the current x positions. For example, player x 2 and robot x 5
            // sends the robot to Pos_BouncerDonePos_R, and player x 7 sends it to
            // Pos_BouncerDonePos_L.
            Robot_Entrance.WalkTo(piku.bodyRb.position.x < Robot_Entrance.bodyRb.position.x ? Pos_BouncerDonePos_R : Pos_BouncerDonePos_L, direction.none);
            Door_Disco.actionModule.enabled = true;
            while (!Robot_Entrance.onTarget) { yield return null; }
            piku.PlayerInput();


            #region Inside disco
            // Blocks until the player stands inside the club trigger; the three villagers start
            // staring only after that.
            yield return Trigger_InsideClub.WaitUntilInside(piku);
            VillagerResistance1.LookIntenselyAt(piku);
            VillagerResistance2.LookIntenselyAt(piku);
            VillagerResistance3.LookIntenselyAt(piku);
            yield return VillagerResistance2._WaitForDialogue(dial_InDisco1, piku, DialMove.None);

            // Places the bouncer directly at its done position, using the same side rule as above
            // but evaluated with the current positions.
            if (piku.bodyRb.position.x < Robot_Entrance.bodyRb.position.x) { Robot_Entrance.Teleport(Pos_BouncerDonePos_R, true, true); }
            else { Robot_Entrance.Teleport(Pos_BouncerDonePos_L, true, true); }
            // The player is walked into place facing left, and the dialogue chain starts only once
            // onTarget reports arrival.
            piku.WalkTo(Pos_PikuInClub, direction.left);
            while (!piku.onTarget) { yield return null; }

            // Each call waits for its dialogue to end, so the lines alternate between speakers in
            // exactly this order.
            yield return VillagerResistance1._WaitForDialogue(dial_InDisco2, piku, DialMove.None);
            yield return VillagerResistance2._WaitForDialogue(dial_InDisco3, piku, DialMove.None);
            yield return VillagerResistance3._WaitForDialogue(dial_InDisco4, piku, DialMove.None);
            yield return VillagerResistance1._WaitForDialogue(dial_InDisco5, piku, DialMove.None);
            yield return VillagerResistance2._WaitForDialogue(dial_InDisco6, piku, DialMove.None);
            yield return VillagerResistance1._WaitForDialogue(dial_InDisco7, piku, DialMove.None);
            yield return VillagerResistance3._WaitForDialogue(dial_InDisco8, piku, DialMove.None);
            yield return VillagerResistance1._WaitForDialogue(dial_InDisco9, piku, DialMove.None);

            // Pans the camera to the dancing robot for three seconds, then back to the player with
            // a short pause before the talk resumes.
            PikuCamera_SinglePlayer.S.TargetToFollow = Robot_Dancing.bodyRb.transform;
            yield return Yields.WaitFor3Secs;

            PikuCamera_SinglePlayer.S.TargetToFollow = piku.bodyRb.transform;
            yield return Yields.WaitForASemiSec;
            yield return VillagerResistance1._WaitForDialogue(dial_InDisco10, piku, DialMove.None);
            yield return VillagerResistance3._WaitForDialogue(dial_InDisco11, piku, DialMove.None);
            yield return VillagerResistance2._WaitForDialogue(dial_InDisco12, piku, DialMove.None);

            piku.PlayerInput();
            #endregion

            //NEWSEGMENT
            MainStory_Manager.S.StartNewSegment(19);
        }

        // When entered after the first block in the same run, hasBeenSetup is already true and the
        // bouncer setup is skipped.
        if (MainStory_Manager.S.CurrentSegment == 19)
        {
            if (!hasBeenSetup)
            {
                Robot_Entrance.canTalk = true;
                Robot_Entrance.SetDialogues(dial_Bouncer_Done);
                Robot_Entrance.WalkTo(piku.bodyRb.position.x < Robot_Entrance.bodyRb.position.x ? Pos_BouncerDonePos_R : Pos_BouncerDonePos_L, direction.none);
                // The Teleport after WalkTo puts the bouncer at the chosen side's position at
                // once; the side is recomputed in each call from the same positions.
                Robot_Entrance.Teleport(piku.bodyRb.position.x < Robot_Entrance.bodyRb.position.x ? Pos_BouncerDonePos_R : Pos_BouncerDonePos_L, true, true);

                Door_Disco.actionModule.enabled = true;
                hasBeenSetup = true;
            }
            // Each villager gets its own reminder line and is made talkative, so the conversation
            // can be recapped on demand.
            VillagerResistance1.SetDialogues(dial_Reminder1);
            VillagerResistance1.canTalk = true;
            VillagerResistance2.SetDialogues(dial_Reminder2);
            VillagerResistance2.canTalk = true;
            VillagerResistance3.SetDialogues(dial_Reminder3);
            VillagerResistance3.canTalk = true;

            // Talking to the dancing robot now runs _DancerDialogue, which can start the dance
            // battle scene.
            Robot_Dancing.dialogueModule.customCoroutineDial = _DancerDialogue;
            Robot_Dancing.canTalk = true;
        }
        #region Disco destroyed
        // Segment 20 covers the first visit after the dance battle, whether it is reached directly
        // or straight after the segment 19 block.
        if (MainStory_Manager.S.CurrentSegment == 20)
        {
            if (!hasBeenSetup)
            {
                // Swaps the active robot object for its broken counterpart, which gets its own
                // dialogue line.
                Robot_Dancing.gameObject.SetActive(false);
                Robot_Broken.gameObject.SetActive(true);

                Robot_Broken.SetDialogues(dial_RobotBeat);
                Robot_Broken.canTalk = true;
                Robot_Entrance.canTalk = true;
                Robot_Entrance.SetDialogues(dial_Bouncer_Done);
                Robot_Entrance.WalkTo(piku.bodyRb.position.x < Robot_Entrance.bodyRb.position.x ? Pos_BouncerDonePos_R : Pos_BouncerDonePos_L, direction.none);
                Robot_Entrance.Teleport(piku.bodyRb.position.x < Robot_Entrance.bodyRb.position.x ? Pos_BouncerDonePos_R : Pos_BouncerDonePos_L, true, true);
                VillagerResistance2.Destroy();
                VillagerResistance3.Destroy();
                DancingVillager_ToRemove.Disable();
                // World music is stopped only if the player is currently inside the disco house.
                if(piku.CurrentHouse == house_disco) { LevelSpecific.S.StopWorldMusic(0); }               

                hasBeenSetup = true;
            }
            // Villager 1 is silenced and moved to its after-robot spot both by walking and by an
            // immediate teleport, so it is waiting there before the trigger fires.
            VillagerResistance1.canTalk = false;
            VillagerResistance1.WalkTo(Pos_VillagerAfterRobot, direction.left);
            VillagerResistance1.Teleport(Pos_VillagerAfterRobot, true, true);
            yield return Trigger_AfterRobot.WaitUntilInside(piku);
            // Listener mode is used here, unlike the club conversation, which passes
            // DialMove.None.
            yield return VillagerResistance1._WaitForDialogue(dial_AfterRobotVillager, piku, DialMove.Listener);
            // Holds the player in place during the item animation; control returns only after the
            // villager has left the view.
            piku.BehaviorStart_StickTo(direction.right);
            // The string argument is passed through to the inventory call along with the item;
            // this method does not read it.
            yield return InventoryManager.S._AddObjectWithAnimation(Object_MagneticCard, "MetroCard", false);

            VillagerResistance1.WalkTo(Pos_DiscoFarAway, direction.right);
            // Polls each frame until the villager's bounds, legs included, leave the camera's
            // view, then destroys it.
            while (LevelSpecific.S.PikuCam.IsVisible(VillagerResistance1.BoundsWithLegs)) { yield return null; }
            VillagerResistance1.Destroy();             piku.PlayerInput();

            //NEWSEGMENT
            MainStory_Manager.S.StartNewSegment(21);
        }





        // Runs only when no earlier block did setup, that is, when the level is entered at segment
        // 21 or later. It rebuilds the after-battle state without the card sequence.
        if (MainStory_Manager.S.CurrentSegment >= 21 && !hasBeenSetup)
        {
            Robot_Dancing.gameObject.SetActive(false);
            Robot_Broken.gameObject.SetActive(true);

            Robot_Broken.SetDialogues(dial_RobotBeat);
            Robot_Broken.canTalk = true;
            VillagerResistance1.Destroy();
            VillagerResistance2.Destroy();
            VillagerResistance3.Destroy();
            if (piku.CurrentHouse == house_disco) { LevelSpecific.S.StopWorldMusic(0); }

        }
        #endregion


        // The block at segment 21 and above does not set hasBeenSetup, so segments 21 to 46 also
        // pass through here and place the bouncer aside. At 47 and above, only the previous block
        // applies.
        if (MainStory_Manager.S.CurrentSegment < 47 && !hasBeenSetup)
        {
            Robot_Entrance.canTalk = true;
            Robot_Entrance.SetDialogues(dial_Bouncer_Done);
            Robot_Entrance.WalkTo(piku.bodyRb.position.x < Robot_Entrance.bodyRb.position.x ? Pos_BouncerDonePos_R : Pos_BouncerDonePos_L, direction.none);
            Robot_Entrance.Teleport(piku.bodyRb.position.x < Robot_Entrance.bodyRb.position.x ? Pos_BouncerDonePos_R : Pos_BouncerDonePos_L, true, true);
        }

            yield break;
    }


    #region Bouncer at the Entrance
    public IEnumerator _BouncerDialogue(NPC listener)
    {
        // Talking is disabled for the whole scan so the dialogue cannot restart mid-check; every
        // exit path turns it back on.
        Robot_Entrance.canTalk = false;
        yield return Robot_Entrance._WaitForDialogue(dial_Bouncer1, listener, DialMove.Listener);
        // Choice index 1 ends the exchange without scanning.
        if (DialogueManager.S.LastChoice == 1) { Robot_Entrance.canTalk = true; yield break; }

        // The looping scan sound is attached to the ray's transform. Its multiplier drops to 0 on
        // each move and goes back to 1 on the next frame.
        SoundSystem_SFXPlayer SP_Scan = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Scan, RobotCheckRay.selfTransform);

        RobotCheckRay.Open(listener.bodyTransform.position.x < Robot_Entrance.bodyTransform.position.x ? -1 : 1);
        // Starts at -1 so the first detected move becomes 0 and plays the first warning. The
        // fourth move, index 3, ends the scan as a failure.
        int DontMoveIndex = -1;
        float CurrentTime = 0;
        bool hasAnalyzed = false; bool success = true;
        bool hasDoneFirstComputing = false; bool hasDoneSecondComputing = false;

        // The player is held facing the robot during the scan; any input registered below counts
        // as moving.
        piku.BehaviorStart_StickToWithOrientation(Robot_Entrance.bodyTransform);
        piku.LookIntenselyAt(Robot_Entrance);
        while (!hasAnalyzed)
        {
            SP_Scan.SetMultiplier(1);
            // Only the current frame's delta is added per loop pass, so time spent inside a
            // dialogue does not count toward the scan.
            CurrentTime += Time.deltaTime;

            // Input counts as movement when axis 0 passes a 0.1 dead zone or buttons 1, 3 or 4 are
            // pressed on this frame.
            bool buttonDown =
               Mathf.Abs(PlayerManager.S.GetPlayer().GetRewiredPlayer().GetAxis(0)) > 0.1f
                || PlayerManager.S.GetPlayer().GetRewiredPlayer().GetButtonDown(1)
                || PlayerManager.S.GetPlayer().GetRewiredPlayer().GetButtonDown(3)
                || PlayerManager.S.GetPlayer().GetRewiredPlayer().GetButtonDown(4);
            if (buttonDown)
            {
                SP_Scan.SetMultiplier(0);
                GameManager.SoundSystem.PlayW_SFX(SFX_ScanFail, RobotCheckRay.selfTransform.position);
                piku.FX_Shake(0.075f,0.075f,0.5f);
                piku.Act(expressionEnum.surprised, 0.5f);
                // Resetting the timer means the 9 seconds must be held still after the last move.
                // The computing lines are flagged and do not repeat after a reset.
                DontMoveIndex++; CurrentTime = 0;
                if (DontMoveIndex == 0)
                {
                    RobotCheckRay.Close();
                    yield return Robot_Entrance._WaitForDialogue(dial_Bouncer_DontMove1, listener, DialMove.None);
                    // The ray reopens toward the listener's current side, which may have changed
                    // while the warning played.
                    RobotCheckRay.Open(listener.bodyTransform.position.x < Robot_Entrance.bodyTransform.position.x ? -1 : 1);
                }
                else if (DontMoveIndex == 1)
                {
                    RobotCheckRay.Close();
                    yield return Robot_Entrance._WaitForDialogue(dial_Bouncer_DontMove2, listener, DialMove.None);
                    RobotCheckRay.Open(listener.bodyTransform.position.x < Robot_Entrance.bodyTransform.position.x ? -1 : 1);
                }
                else if (DontMoveIndex == 2)
                {
                    RobotCheckRay.Close();
                    yield return Robot_Entrance._WaitForDialogue(dial_Bouncer_DontMove3, listener, DialMove.None);
                    RobotCheckRay.Open(listener.bodyTransform.position.x < Robot_Entrance.bodyTransform.position.x ? -1 : 1);
                }
                else if (DontMoveIndex == 3)
                {
                    RobotCheckRay.Close();
                    yield return Robot_Entrance._WaitForDialogue(dial_Bouncer_DontMoveFinal, listener, DialMove.None);
                    hasAnalyzed = true; success = false;
                }
            }
            // At 3 seconds the first computing line plays and the scan pitch is multiplied by 1.1.
            // At 6 seconds it is multiplied again, giving about 1.21 times the starting pitch.
            if (!hasDoneFirstComputing && CurrentTime >= 3)
            {
                yield return Robot_Entrance._WaitForDialogue(dial_Bouncer_Computing1, listener, DialMove.None);
                SP_Scan.audioSource.pitch *= 1.1f;
                hasDoneFirstComputing = true;
            }
            if (!hasDoneSecondComputing && CurrentTime >= 6)
            {
                yield return Robot_Entrance._WaitForDialogue(dial_Bouncer_Computing2, listener, DialMove.None);
                SP_Scan.audioSource.pitch *= 1.1f;
                hasDoneSecondComputing = true;
            }
            // Nine seconds of stillness end the loop with success still true.
            if (CurrentTime >= 9) { hasAnalyzed = true; }
            yield return null;
        }
        // Cleanup runs for both outcomes before the result is checked.
        SP_Scan.Stop();
        piku.PlayerInput();
        piku.LookStopIntense(Robot_Entrance);
        RobotCheckRay.Close();

        // A failure from moving leaves the story segment unchanged, and the bouncer can be asked
        // again.
        if (!success) { Robot_Entrance.canTalk = true; yield break; }

        // A still player passes only when wearing either pair of glasses. Otherwise the fail line
        // plays, and at segment 16 the story moves to 17.
        if (!InventoryManager.S.CheckCurrentHat(Hat_Sunglasses) && !InventoryManager.S.CheckCurrentHat(Hat_XrayGlasses))
        {
            GameManager.SoundSystem.PlayW_SFX(SFX_ScanFail, RobotCheckRay.selfTransform.position);
            yield return Robot_Entrance._WaitForDialogue(dial_Bouncer_Fail, piku, DialMove.None);
            if (MainStory_Manager.S.CurrentSegment == 16) { MainStory_Manager.S.StartNewSegment(17); }
            Robot_Entrance.canTalk = true;
            yield break;
        }

        GameManager.SoundSystem.PlayW_SFX(SFX_ScanSuccess, RobotCheckRay.selfTransform.position);
        yield return Robot_Entrance._WaitForDialogue(dial_Bouncer_Success, piku, DialMove.None);
        // Releases the wait in EventsCoroutine, which then moves the bouncer aside and enables the
        // disco door.
        bouncerIsDone = true;
        Robot_Entrance.canTalk = true;
        yield break;
    }
    #endregion

    public IEnumerator _DancerDialogue(NPC listener)
    {
        // Choice index 0 accepts the challenge: the player is frozen, then a smooth transition
        // loads the dance battle scene with the given 1.3 argument. Any other choice just ends the
        // talk.
        yield return Robot_Dancing._WaitForDialogue(dial_DanceKing_Ask, listener, DialMove.None);
        if (DialogueManager.S.LastChoice == 0)
        {
            piku.BehaviorStart_StickTo(direction.none);
            TransitionModule.S.SceneTransition_Smooth(Scene_DanceBattle.SceneName, true, 1.3f);
        }
        yield break;
    }
}

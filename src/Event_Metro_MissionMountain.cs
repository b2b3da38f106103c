/*
 * Runs the metro base's story events for the mountain boss arc, choosing what to stage from the
 * current main story segment. At segment 25 it places the villagers, waits for the player to enter
 * a trigger, has one villager hand over the water hat, then advances to 26. At segments 26 and 27
 * it stages the same room, shows a frog once the boss has been attempted, and plays a short scene
 * when the player comes back from the boss scene. At segment 28 it plays the long celebration and
 * alarm cutscene, then advances to 29. From 29 on it hands control to the electric puzzle script.
 * The segment checks are separate ifs tested in order, so each reads the segment afresh after the
 * block before it ends, and the shared hasBeenSetup flag keeps the one-time setup from running
 * twice.
 */
using System.Collections.Generic;
using UnityEngine;
using Pikuniku;
using Pikuniku.Rumble;
using Pikuniku.Event;
using Pikuniku.Persistence;


/// <summary>
/// Scene event whose whole behaviour lives in the EventsCoroutine override. Inspector fields supply
/// the villagers, positions, bounds, sounds and props that each story segment arranges.
/// </summary>
public class Event_Metro_MissionMountain : EventScript
{
    #region Base NPC properties

    #region Initial setup
    /// <summary>
    /// Dialogue segments are built once per type from string keys and are only handed to villagers
    /// or to the dialogue manager. The same segment objects are reused by every segment block that
    /// needs them.
    /// </summary>
    static readonly dialogueSegment dial_workshop_mountainBoss = new dialogueSegment("workshop_mountainBoss", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_mountainBossExplain = new dialogueSegment("mountainBoss_question", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_GoofyBefMountain = new dialogueSegment("mountainBoss_VrRoom", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_mountainVillagerBefMountain = new dialogueSegment("mountainBoss_valleyGuy", dialogueType.SceneSpecific);

    /// <summary>
    /// The three base villagers are moved and given new dialogue, looks and behaviours in every
    /// segment block.
    /// </summary>
    public Villager NPC_Leader, NPC_Wise, NPC_Goofy;
    public Piku piku;

    public Transform Position_Whiteboard, Pos_Workshop, Position_Computers;

    /// <summary>
    /// Assigned to a villager's wanderRect just before BehaviorStart_Wander, so each wanderer stays
    /// inside its own room.
    /// </summary>
    public WorldBounds Bounds_Computers, Bounds_Workshop;

    /// <summary>
    /// Spot in the computer room for the villager from the valley, used at segments 25 to 27; at 28
    /// the same villager moves to Pos_CelebMountain.
    /// </summary>
    public Transform Pos_MountainVillagerCompRoom;
    public Villager NPC_FromValley;

    /// <summary>
    /// Both are switched on in the setup blocks for segments 25 to 27 and never switched off here.
    /// </summary>
    public SpriteRenderer Sprite_MountainBossInstructions;
    public GameObject Wrapper_WorkshopMountainBoss;

    /// <summary>
    /// Only used when the player arrives from the boss scene: Piku appears at Pos_BossRespawn,
    /// Goofy at Pos_NearBed, and the camera snaps to camBounds_Beds.
    /// </summary>
    public Transform Pos_NearBed, Pos_BossRespawn;
    public CamBounds camBounds_Beds;

    #endregion

    #region re-enter scene
    /// <summary>
    /// Runtime-only flag, excluded from Unity serialization, so it is not saved with the scene. It
    /// stops the setup blocks for segments 25 to 27 from re-placing the characters when it is
    /// already true, it is set at the end of the celebration, and it is copied into the electric
    /// puzzle script before that script starts.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public bool hasBeenSetup;
    #endregion

    #region Give Hat

    /// <summary>
    /// The two halves of the hat scene, played before and after the hat is added to the inventory.
    /// </summary>
    static readonly dialogueSegment dial_GiveWaterHat1 = new dialogueSegment("waterCanOffer", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_GiveWaterHat2 = new dialogueSegment("waterCanOffer2", dialogueType.SceneSpecific);

    /// <summary>
    /// Pos_GiveHatTP is where the villager reappears before walking to Pos_GiveHatNextToPiku beside
    /// the player.
    /// </summary>
    public Transform Pos_GiveHatTP, Pos_GiveHatNextToPiku;
    /// <summary>
    /// The segment 25 block waits until Piku is inside this trigger before the hat scene starts.
    /// </summary>
    public EventTrigger Trigger_GiveHat;
    public HatSO Hat_Water;


    #endregion

    #endregion

    #region Celebration event

    static readonly dialogueSegment dial_celeb1 = new dialogueSegment("celebMountain1", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb2 = new dialogueSegment("celebMountain2", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb3 = new dialogueSegment("celebMountain3", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb4 = new dialogueSegment("celebMountain4", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb5 = new dialogueSegment("celebMountain5", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb6 = new dialogueSegment("celebMountain6", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb7 = new dialogueSegment("celebMountain7", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb8 = new dialogueSegment("celebMountain8", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb9 = new dialogueSegment("celebMountain9", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb10 = new dialogueSegment("celebMountain10", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb11 = new dialogueSegment("celebMountain11", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb12 = new dialogueSegment("celebMountain12", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb13 = new dialogueSegment("celebMountain13", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb14 = new dialogueSegment("celebMountain14", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb15 = new dialogueSegment("celebMountain15", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb16 = new dialogueSegment("celebMountain16", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb17 = new dialogueSegment("celebMountain17", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb18 = new dialogueSegment("celebMountain18", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb19 = new dialogueSegment("celebMountain19", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb20 = new dialogueSegment("celebMountain20", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb21 = new dialogueSegment("celebMountain21", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb22 = new dialogueSegment("celebMountain22", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb23 = new dialogueSegment("celebMountain23", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb24 = new dialogueSegment("celebMountain24", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb25 = new dialogueSegment("celebMountain25", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb26 = new dialogueSegment("celebMountain26", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb27 = new dialogueSegment("celebMountain27", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb28 = new dialogueSegment("celebMountain28", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb29 = new dialogueSegment("celebMountain29", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_celeb30 = new dialogueSegment("celebMountain30", dialogueType.SceneSpecific);

    [Header("Celebration event")]
    public Transform Pos_CelebLeader, Pos_CelebWise, Pos_CelebGoofy, Pos_CelebMountain, Pos_CelebPiku;
    /// <summary>
    /// Force-registered before the camera snaps to it at the start of the celebration, and
    /// force-unregistered before the walk to the door so the camera can leave it.
    /// </summary>
    public CamBounds CamBounds_Celeb;
    public Worm worm;
    public Metro_RedAlertLights redAlertLights;
    /// <summary>
    /// Flipped after the lights go out: debris shown, cache hidden. The segment 29 block applies
    /// the same state when the scene was not set up in this run.
    /// </summary>
    public GameObject Wrapper_Debris, Wrapper_Cache;
    /// <summary>
    /// Swapped at the start of the celebration only. Nothing here swaps them back.
    /// </summary>
    public GameObject Stools_Normal, Stools_Celebration;
    /// <summary>
    /// Goofy kicks its km_bottle early in the celebration. The script then waits on isDone and
    /// disables the bottle's collider and km_bottle so it plays no further part.
    /// </summary>
    public Metro_ChampagneBottle champBottle;
    public dialogueModule dm_alert;
    #endregion

    #region Go To electric room
    /// <summary>
    /// Spoken by Goofy only when the player arrives back from the boss scene.
    /// </summary>
    static readonly dialogueSegment dial_mountainBossFailed = new dialogueSegment("mountainBossFailed", dialogueType.SceneSpecific);

    public Transform Pos_Workshop1;
    public Transform Pos_Workshop2, Pos_Workshop3, Pos_PreWorkshop;

    /// <summary>
    /// Goofy looks at Pos_ElectricDoor as the group walks off. camTarget_Door is added as an extra
    /// camera target once the group stops.
    /// </summary>
    public Transform Pos_ElectricDoor;
    public Transform camTarget_Door;
    /// <summary>
    /// Both loop from the alarm until after the tenth celebration line, through the handles kept in
    /// the coroutine.
    /// </summary>
    public SFX_Object SFX_Rumble;
    public SFX_Object SFX_Alarm;

    /// <summary>
    /// Activated at segments 26 and 27 once the boss has been attempted at least once, with
    /// scene_mountain as the scene it sends the player to.
    /// </summary>
    public MiniFrog frog;
    public SceneSO scene_mountain;

    /// <summary>
    /// Started for segments 29 and above, after this script's hasBeenSetup is copied into it.
    /// </summary>
    public Event_Metro_ElectricPuzzle script_electricPuzzle;
    #endregion

    /// <summary>
    /// Its SceneName is compared with the last played scene to tell whether the player has just
    /// come back from the boss.
    /// </summary>
    public SceneSO scene_mountainBoss;

    /// <summary>
    /// Looped on player 0's controller for as long as the alarm sound plays.
    /// </summary>
    public RumbleAsset rumble_alarm;
    public SFX_Object SFX_OnLightsOut;

    /// <summary>
    /// Each block below yields until its own cutscene finishes. Blocks that advance the story call
    /// StartNewSegment at their end, after control has been given back to the player.
    /// </summary>
    public override System.Collections.IEnumerator EventsCoroutine()
    {

        // Segment 25: place everyone, then play the hat scene when the player reaches the trigger.
        if (MainStory_Manager.S.CurrentSegment == 25) // mountain boss explanation
        {
            #region Setup characters
            if (hasBeenSetup == false)
            {
                // Each villager is teleported to its spot and then given a walk to that same spot,
                // so it is placed there with its walk target set where it stands.
                NPC_Leader.Teleport(Position_Whiteboard, true);
                NPC_Leader.WalkTo(Position_Whiteboard, direction.none);
                NPC_Leader.SetDialogues(new dialogueSegment[] { dial_mountainBossExplain });
                NPC_Leader.canTalk = true;

                NPC_Wise.Teleport(Pos_Workshop, true);
                NPC_Wise.SetDialogues(new dialogueSegment[] { dial_workshop_mountainBoss });
                NPC_Wise.canTalk = true;
                NPC_Wise.wanderRect = Bounds_Workshop;
                NPC_Wise.BehaviorStart_Wander();

                NPC_Goofy.Teleport(Position_Computers, true);
                NPC_Goofy.wanderRect = Bounds_Computers;
                NPC_Goofy.BehaviorStart_Wander();
                NPC_Goofy.SetDialogues(new dialogueSegment[] { dial_GoofyBefMountain });
                NPC_Goofy.canTalk = true;

                NPC_FromValley.Teleport(Pos_MountainVillagerCompRoom, true);
                NPC_FromValley.SetDialogues(new dialogueSegment[] { dial_mountainVillagerBefMountain });
                NPC_FromValley.canTalk = true;
                // The valley villager is enabled before it is told to walk.
                NPC_FromValley.Enable();
                NPC_FromValley.WalkTo(Pos_MountainVillagerCompRoom, direction.none);

                Sprite_MountainBossInstructions.enabled = true;
                Wrapper_WorkshopMountainBoss.SetActive(true);

                hasBeenSetup = true;
            }
            #endregion

            // wait for give hats
            yield return Trigger_GiveHat.WaitUntilInside(piku);
            #region Give boss hat

            // The walk target is set first; then the villager is moved to Pos_GiveHatTP and the
            // walk is issued again, so it walks in from there to the spot next to Piku.
            NPC_Wise.WalkTo(Pos_GiveHatNextToPiku, direction.left);
            NPC_Wise.Teleport(Pos_GiveHatTP, true, false);
            NPC_Wise.WalkTo(Pos_GiveHatNextToPiku, direction.left);

            // Piku is held in place facing right while both characters look at each other.
            piku.BehaviorStart_StickTo(direction.right);
            piku.LookIntenselyAt(NPC_Wise);
            NPC_Wise.LookIntenselyAt(piku);
            // The dialogue waits until the villager has reached Piku, so the hat is not given from
            // across the room.
            while (NPC_Wise.onTarget == false) { yield return null; }

            yield return NPC_Wise._WaitForDialogue(dial_GiveWaterHat1, piku);
            // The hat animation plays in full between the two halves of the dialogue.
            yield return InventoryManager.S._AddHatWithAnimation(Hat_Water, false);
            yield return NPC_Wise._WaitForDialogue(dial_GiveWaterHat2, piku);

            piku.BehaviorStart_StickTo(direction.right);
            NPC_Wise.WalkTo(Pos_Workshop, direction.right);
            NPC_Wise.LookIntenselyAt(Pos_Workshop);
            // The villager is teleported back only once the camera can no longer see it, so the
            // jump to the workshop stays hidden.
            while (LevelSpecific.S.PikuCam.IsVisible(NPC_Wise.BoundsWithLegs)) { yield return null; }
            NPC_Wise.LookStopIntense();

            // Repeats the workshop setup from the block above, so the villager goes back to
            // wandering and talking as before the hat scene.
            NPC_Wise.Teleport(Pos_Workshop, true);
            NPC_Wise.SetDialogues(new dialogueSegment[] { dial_workshop_mountainBoss });
            NPC_Wise.canTalk = true;
            NPC_Wise.wanderRect = Bounds_Workshop;
            NPC_Wise.BehaviorStart_Wander();

            // Control goes back to the player before the story moves to segment 26.
            piku.LookStopIntense(NPC_Wise);
            piku.LookStopIntense();
            piku.PlayerInput();
            MainStory_Manager.S.StartNewSegment(26);
            #endregion
        }

        // Segments 26 and 27: the same room as segment 25 without the hat scene, plus the frog and
        // the return-from-boss scene.
        if (MainStory_Manager.S.CurrentSegment == 26 || MainStory_Manager.S.CurrentSegment == 27)
        {
            // True when the last scene played has the boss scene's name, meaning the player was
            // sent back here from the boss.
            bool comesFromBoss = GameManager.LastRuntimePlayedScene.Equals(scene_mountainBoss.SceneName);

            // setup characters
            #region Set them up

            if (hasBeenSetup == false)
            {

                NPC_Leader.Teleport(Position_Whiteboard, true);
                NPC_Leader.WalkTo(Position_Whiteboard, direction.none);
                NPC_Leader.SetDialogues(new dialogueSegment[] { dial_mountainBossExplain });
                NPC_Leader.canTalk = true;

                NPC_Wise.Teleport(Pos_Workshop, true);
                NPC_Wise.SetDialogues(new dialogueSegment[] { dial_workshop_mountainBoss });
                NPC_Wise.canTalk = true;
                NPC_Wise.wanderRect = Bounds_Workshop;
                NPC_Wise.BehaviorStart_Wander();

                NPC_FromValley.Teleport(Pos_MountainVillagerCompRoom, true);
                NPC_FromValley.SetDialogues(new dialogueSegment[] { dial_mountainVillagerBefMountain });
                NPC_FromValley.canTalk = true;
                NPC_FromValley.Enable();
                NPC_FromValley.WalkTo(Pos_MountainVillagerCompRoom, direction.none);

                Sprite_MountainBossInstructions.enabled = true;
                Wrapper_WorkshopMountainBoss.SetActive(true);

                // The attempt count defaults to 0 when nothing is stored, so the frog appears only
                // after one or more stored attempts; with 1 attempt it is shown.
                if (DataManager.Get<int>("MountainBoss_Attempts", 0) > 0)
                {
                    frog.gameObject.SetActive(true);
                    frog.Scene_ToTeleport = scene_mountain;
                }

                // Return from the boss: the camera snaps to the beds, Piku stands at the respawn
                // point, and Goofy speaks from beside the bed.
                if (comesFromBoss)
                {
                    LevelSpecific.S.PikuCam.InstantBounds(camBounds_Beds);

                    piku.Teleport(Pos_BossRespawn, true);
                    piku.WalkTo(Pos_BossRespawn, direction.right);

                    NPC_Goofy.Teleport(Pos_NearBed, true);
                    NPC_Goofy.WalkTo(Pos_NearBed, direction.left);
                    NPC_Goofy.LookIntenselyAt(piku);
                    // The dialogue is held until the scene transition has finished, so it does not
                    // start while the screen is still changing.
                    while (TransitionModule.S.isPlaying)
                        yield return null;

                    yield return NPC_Goofy._WaitForDialogue(dial_mountainBossFailed, piku, DialMove.Talker);
                    NPC_Goofy.LookStopIntense();
                    NPC_Goofy.WalkTo(Position_Computers, direction.right);
                    // As with the hat scene, Goofy is teleported to the computers only once he is
                    // off-camera.
                    while (LevelSpecific.S.PikuCam.IsVisible(NPC_Goofy.BoundsWithLegs)) { yield return null; }
                    NPC_Goofy.Teleport(Position_Computers, true);
                    NPC_Goofy.wanderRect = Bounds_Computers;
                    NPC_Goofy.BehaviorStart_Wander();
                    piku.PlayerInput();
                }

                // Runs whether or not the player came from the boss, so after the return scene
                // Goofy gets his wandering setup and dialogue again here.
                NPC_Goofy.Teleport(Position_Computers, true);
                NPC_Goofy.wanderRect = Bounds_Computers;
                NPC_Goofy.BehaviorStart_Wander();
                NPC_Goofy.SetDialogues(new dialogueSegment[] { dial_GoofyBefMountain });
                NPC_Goofy.canTalk = true;

                hasBeenSetup = true;
            }
            #endregion

        }

        // Segment 28: the celebration turns into an alarm, the worm appears, and the group walks
        // to the electric door.
        if (MainStory_Manager.S.CurrentSegment == 28) // Celebration scene
        {
            #region Celebration stuff

            Stools_Normal.SetActive(false);
            Stools_Celebration.SetActive(true);

            // The celebration bounds are registered before the camera snaps to them.
            CamBounds_Celeb.ForceRegister();
            LevelSpecific.S.PikuCam.InstantBounds(CamBounds_Celeb);

            // Everyone is teleported to a celebration spot, then given a walk to that same spot
            // with a facing direction, so each one starts in place and turned the right way.
            piku.Teleport(Pos_CelebPiku, true);
            NPC_Leader.Teleport(Pos_CelebLeader, true);
            NPC_Wise.Teleport(Pos_CelebWise, true);
            NPC_Goofy.Teleport(Pos_CelebGoofy, true);
            NPC_FromValley.Teleport(Pos_CelebMountain, true);

            NPC_Leader.WalkTo(Pos_CelebLeader, direction.right);
            NPC_Wise.WalkTo(Pos_CelebWise, direction.right);
            NPC_Goofy.WalkTo(Pos_CelebGoofy, direction.left);
            NPC_FromValley.WalkTo(Pos_CelebMountain, direction.right);
            piku.WalkTo(Pos_CelebPiku, direction.left);

            piku.LookIntenselyAt(NPC_Leader);
            NPC_Leader.LookIntenselyAt(piku);
            NPC_FromValley.LookIntenselyAt(piku);
            NPC_Goofy.LookIntenselyAt(NPC_Wise);
            NPC_Wise.LookIntenselyAt(NPC_Goofy);


            NPC_Leader.Act(expressionEnum.happy);
            NPC_FromValley.Act(expressionEnum.happy);
            NPC_Leader.Dance(true);
            NPC_FromValley.Dance(true);
            NPC_Goofy.Dance(true);

            // The scripted lines wait until the scene transition is over.
            while (TransitionModule.S.isPlaying)
                yield return null;

            yield return Yields.WaitForASec;
            yield return NPC_Leader._WaitForDialogue(dial_celeb1, piku);
            // The kick happens here, but the bottle is only waited on after two more lines, so it
            // can settle while the talk goes on.
            NPC_Goofy.Kick(champBottle.km_bottle);
            NPC_Leader.BehaviorStart_StickTo(direction.left);
            NPC_Leader.LookIntenselyAt(NPC_FromValley);
            yield return NPC_FromValley._WaitForDialogue(dial_celeb2, piku);
            NPC_Leader.BehaviorStart_StickTo(direction.right);
            NPC_Leader.LookIntenselyAt(piku);
            yield return NPC_Leader._WaitForDialogue(dial_celeb3, piku);

            while (!champBottle.isDone)
                yield return null;
            champBottle.bottleCollider.enabled = false;
            champBottle.km_bottle.enabled = false;

            // The surprise beat: expressions, a jump for all five, and the dancing stops.
            yield return Yields.WaitForASemiSec;
            NPC_Leader.Act(expressionEnum.surprised);
            NPC_Wise.Act(expressionEnum.none);
            NPC_Goofy.Act(expressionEnum.surprised);
            NPC_FromValley.Act(expressionEnum.surprised);
            piku.Act(expressionEnum.surprised, 1, true);
            NPC_Wise.BehaviorStart_StickToWithOrientation(piku.bodyTransform);
            NPC_Leader.Jump();
            NPC_Wise.Jump();
            NPC_Goofy.Jump();
            NPC_FromValley.Jump();
            piku.Jump();
            NPC_Leader.Dance(false);
            NPC_Goofy.Dance(false);
            NPC_FromValley.Dance(false);

            // Goofy and the valley villager panic toward a point 2 units to one side of their
            // current walk target; a target at x = 5 gives x = 7 for Goofy and x = 3 for the
            // valley villager.
            NPC_Goofy.PanicWalk(NPC_Goofy.targetPos + Vector2.right * 2);
            NPC_FromValley.PanicWalk(NPC_FromValley.targetPos + Vector2.left * 2);
            LookingHelpers.MakeThemAllLookIntensely(piku, NPC_Leader, NPC_Wise, NPC_Goofy, NPC_FromValley);

            LevelSpecific.S.StopWorldMusic();
            SoundSystem_SFXPlayer SP_Alarm = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Alarm);
            SoundSystem_SFXPlayer SP_Rumble = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Rumble);
            RumbleInstance RI_Alarm = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_alarm);
            redAlertLights.LaunchRedAlert();
            LevelSpecific.S.PikuCam.StartShake(1f);
            // This line is launched without a waiting helper, so the loop below polls the dialogue
            // manager until it is done.
            DialogueManager.S.LaunchDialogue(dial_celeb4, dm_alert, null, DialMove.NoneAndNoDirection);
            while (DialogueManager.S.isPlaying)
                yield return null;
            yield return Yields.WaitForASec;
            yield return NPC_Leader._WaitForDialogue(dial_celeb5, NPC_Wise);
            yield return NPC_Wise._WaitForDialogue(dial_celeb6, NPC_Leader);
            yield return NPC_Leader._WaitForDialogue(dial_celeb7, NPC_Wise);
            yield return NPC_Wise._WaitForDialogue(dial_celeb8, NPC_Leader);
            yield return NPC_Leader._WaitForDialogue(dial_celeb9, NPC_Wise);
            yield return NPC_Wise._WaitForDialogue(dial_celeb10, NPC_Leader);
            yield return Yields.WaitForASec;
            // The alarm ends: rumble and both loops stop, the lights go black, the shake stops and
            // the debris appears.
            RI_Alarm.Stop();
            SP_Alarm.Stop();
            SP_Rumble.Stop();
            GameManager.SoundSystem.PlayW_SFX(SFX_OnLightsOut);
            redAlertLights.SetBlackMat();
            LevelSpecific.S.PikuCam.StopShake(false);
            Wrapper_Debris.SetActive(true);
            Wrapper_Cache.SetActive(false);
            // The two who panicked walk back to their celebration spots.
            NPC_Goofy.WalkTo(Pos_CelebGoofy, direction.left);
            NPC_FromValley.WalkTo(Pos_CelebMountain, direction.right);
            yield return Yields.WaitForASec;

            worm.GetUp();
            worm.LookIntenselyAt(NPC_Leader);

            // Spoken with no listener and no movement or direction.
            yield return NPC_FromValley._WaitForDialogue(dial_celeb11, null, DialMove.NoneAndNoDirection);
            LookingHelpers.MakeThemAllLookIntensely(worm, piku, NPC_Leader, NPC_Wise, NPC_Goofy, NPC_FromValley);
            // The red alert renderers are hidden before the worm's lines.
            redAlertLights.SetRenderers(false);
            NPC_Leader.Jump();
            NPC_Wise.Jump();
            NPC_Goofy.Jump();
            NPC_FromValley.Jump();
            piku.Jump();
            NPC_Leader.Act(expressionEnum.surprised, 0, true);
            NPC_Wise.Act(expressionEnum.surprised, 0, true);
            NPC_Goofy.Act(expressionEnum.surprised, 0, true);
            NPC_FromValley.Act(expressionEnum.surprised, 0, true);
            piku.Act(expressionEnum.surprised, 1, true);
            yield return Yields.WaitForASemiSec;
            yield return worm._WaitForDialogue(dial_celeb12, NPC_Leader);
            NPC_Leader.Jump();
            worm.LookIntenselyAt(piku);
            yield return NPC_Leader._WaitForDialogue(dial_celeb13, worm);
            yield return worm._WaitForDialogue(dial_celeb14, piku);
            worm.LookIntenselyAt(NPC_Leader);
            yield return NPC_Leader._WaitForDialogue(dial_celeb15, worm);

            yield return worm._WaitForDialogue(dial_celeb16, NPC_Leader);
            NPC_Leader.Act(expressionEnum.none);
            yield return NPC_Leader._WaitForDialogue(dial_celeb17, worm);
            NPC_Wise.Act(expressionEnum.none);
            NPC_Goofy.Act(expressionEnum.none);
            NPC_FromValley.Act(expressionEnum.none);
            // Track 0 is stopped and track 1 started before the world music is resumed.
            GameManager.SoundSystem.WorldMusic.StopTrack(0);
            GameManager.SoundSystem.WorldMusic.PlayTrack(1);
            LevelSpecific.S.ResumeWorldMusic(3);

            yield return worm._WaitForDialogue(dial_celeb18, NPC_Leader);

            LookingHelpers.MakeThemAllLookIntensely(NPC_FromValley, piku, worm, NPC_Wise, NPC_Leader, NPC_Goofy);
            yield return NPC_FromValley._WaitForDialogue(dial_celeb19, NPC_Wise);
            LookingHelpers.MakeThemAllLookIntensely(NPC_Wise, worm, piku, NPC_Leader, NPC_FromValley, NPC_Goofy);
            yield return NPC_Wise._WaitForDialogue(dial_celeb20, NPC_Leader);
            yield return worm._WaitForDialogue(dial_celeb21, NPC_Wise);
            LookingHelpers.MakeThemAllLookIntensely(NPC_Leader, piku, NPC_FromValley, worm, NPC_Wise, NPC_Goofy);
            yield return NPC_Leader._WaitForDialogue(dial_celeb22, worm);

            // Goofy heads toward the workshop while the others keep talking.
            NPC_Goofy.LookIntenselyAt(Pos_PreWorkshop);
            NPC_Goofy.WalkTo(Pos_PreWorkshop, direction.right);

            LookingHelpers.MakeThemAllLookIntensely(worm, piku, NPC_Leader, NPC_Wise, NPC_FromValley);
            yield return worm._WaitForDialogue(dial_celeb23, NPC_Leader);
            // The worm stops looking and goes back down, followed by a 3 second pause.
            worm.LookStopAll();
            worm.GetDown();
            yield return Yields.WaitFor3Secs;

            LookingHelpers.MakeThemAllLookIntensely(NPC_FromValley, piku, NPC_Wise, NPC_Leader);
            yield return NPC_FromValley._WaitForDialogue(dial_celeb24, NPC_Leader);

            // Piku turns to face each speaker in turn by sticking with orientation to their body.
            piku.BehaviorStart_StickToWithOrientation(NPC_Wise.bodyTransform);
            LookingHelpers.MakeThemAllLookIntensely(NPC_Wise, piku, NPC_Leader, NPC_FromValley);
            yield return NPC_Wise._WaitForDialogue(dial_celeb25, NPC_Leader);

            piku.BehaviorStart_StickToWithOrientation(NPC_Leader.bodyTransform);
            piku.LookIntenselyAt(NPC_Leader);
            yield return Yields.WaitForASec;

            NPC_Wise.BehaviorStart_StickToWithOrientation(NPC_Goofy.bodyTransform);
            piku.BehaviorStart_StickToWithOrientation(NPC_Goofy.bodyTransform);
            piku.LookIntenselyAt(NPC_Wise);
            LookingHelpers.MakeThemAllLookIntensely(NPC_Goofy, piku, NPC_Leader, NPC_Wise, NPC_FromValley);
            yield return NPC_Goofy._WaitForDialogue(dial_celeb26, piku);
            // The camera bounds are dropped before the group walks, so the camera is free to
            // follow them toward the door.
            CamBounds_Celeb.ForceUnregister();

            // A chain forms: Goofy walks to Pos_Workshop3, the wise villager follows Goofy, Piku
            // follows the wise villager, and the leader follows Piku. The leader is added as a
            // camera target.
            NPC_Goofy.LookIntenselyAt(Pos_ElectricDoor);
            NPC_Goofy.WalkTo(Pos_Workshop3, direction.right);
            NPC_Wise.BehaviorStart_Follow(NPC_Goofy);
            NPC_Wise.LookIntenselyAt(NPC_Goofy);
            piku.BehaviorStart_Follow(NPC_Wise);
            piku.LookIntenselyAt(NPC_Wise);
            NPC_Leader.BehaviorStart_Follow(piku);
            NPC_Leader.LookIntenselyAt(piku);
            PikuCamera_SinglePlayer.S.AddTarget(NPC_Leader.transform);
            // The four waits run one after another, but all four characters move at once, so the
            // coroutine continues only once every one of them has arrived.
            while (NPC_Goofy.onTarget == false) { yield return null; }
            while (NPC_Wise.onTarget == false) { yield return null; }
            while (piku.onTarget == false) { yield return null; }
            while (NPC_Leader.onTarget == false) { yield return null; }
            // Everyone is held facing right, and the camera also takes in the door target.
            NPC_Goofy.BehaviorStart_StickTo(direction.right);
            NPC_Wise.BehaviorStart_StickTo(direction.right);
            NPC_Leader.BehaviorStart_StickTo(direction.right);
            piku.BehaviorStart_StickTo(direction.right);
            PikuCamera_SinglePlayer.S.AddTarget(camTarget_Door);
            // Three lines with no listener, spoken in front of the door.
            yield return NPC_Wise._WaitForDialogue(dial_celeb27, null, DialMove.None);
            yield return NPC_Goofy._WaitForDialogue(dial_celeb28, null, DialMove.None);
            yield return NPC_Leader._WaitForDialogue(dial_celeb29, null, DialMove.None);

            piku.BehaviorStart_StickToWithOrientation(NPC_Wise.bodyTransform);
            piku.LookIntenselyAt(NPC_Wise);
            yield return NPC_Wise._WaitForDialogue(dial_celeb30, piku);

            // Marks the scene as arranged, so later checks of the flag, including the copy handed
            // to the electric puzzle script, skip re-placing it.
            hasBeenSetup = true;

            // Extra camera targets are cleared and the camera goes back to following Piku before
            // input returns.
            PikuCamera_SinglePlayer.S.ClearAdditionalTargets();
            PikuCamera_SinglePlayer.S.ResetToDefaultPiku();

            piku.PlayerInput();
            piku.LookStopAll();

            MainStory_Manager.S.StartNewSegment(29);

            #endregion
        }

        // Segment 29 and later: this script only prepares the room and hands over to the electric
        // puzzle.
        if (MainStory_Manager.S.CurrentSegment >= 29)
        {
            // Entering at 29 or later without the celebration in this run still shows the room
            // after the alarm, with debris and no cache.
            if (!hasBeenSetup)
            {
                Wrapper_Cache.SetActive(false);
                Wrapper_Debris.SetActive(true);
            }

            // The flag is copied before the puzzle starts, so the puzzle's own setup can see
            // whether this scene was already arranged.
            script_electricPuzzle.hasBeenSetup = this.hasBeenSetup;
            script_electricPuzzle.StartEvent();
        }
    }
}

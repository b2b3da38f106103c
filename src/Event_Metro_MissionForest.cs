/*
 * Stages a metro scene by story segment, using the inspector references below and one coroutine.
 * In segment 23 it places the characters for the forest boss briefing, and it first plays a short
 * failure scene if the player has just come back from the forest boss scene. In segment 24 it
 * plays the celebration cutscene. It then advances the story to segment 25 while the screen is
 * closed and rearranges everyone for the mountain boss. When the segment reads 25 or more, it
 * hands control to the mountain mission script and passes on a flag that says whether characters
 * were already placed in this run.
 */
using System.Collections;
using Pikuniku.Event;
using Pikuniku.Persistence;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// An EventScript whose work all happens in EventsCoroutine, driven by the fields assigned in the
/// inspector.
/// </summary>
public class Event_Metro_MissionForest : EventScript
{
	// Here you can declare any variable you may need
	public Transform Position_Whiteboard,
	Position_Workshop,
	Position_Computers;

	/// <summary>
	/// Assigned to an NPC's wanderRect just before BehaviorStart_Wander, so each wanderer stays
	/// inside its own area.
	/// </summary>
	public WorldBounds Bounds_Computers,
	Bounds_Workshop;

	public Villager NPC_Leader,
	NPC_Wise,
	NPC_Goofy;

	public Piku piku;
	
	/// <summary>
	/// Its SceneName is compared with GameManager.LastRuntimePlayedScene to tell whether this scene
	/// was entered straight from the forest boss.
	/// </summary>
	public SceneSO Scene_ForestBoss;
    private const string ForestBossDone_STRING = "ForestBoss_Done";
    public Transform Pos_NearBed,
	Pos_BossRespawn;
    /// <summary>
    /// Camera bounds applied instantly on a return from the boss, so the shot opens on the bed area
    /// where Piku respawns.
    /// </summary>
    public CamBounds camBounds_Beds;
    public SpriteRenderer Sprite_ForestBossInstructions,
    Sprite_MountainBossInstructions;
    /// <summary>
    /// Workshop props for each boss: the forest one is shown in segment 23 and the mountain one
    /// once segment 25 has been started.
    /// </summary>
    public GameObject Wrapper_WorkshopForestBoss,
    Wrapper_WorkshopMountainBoss;

	/// <summary>
	/// Shown only after at least one forest boss attempt has been stored, and then set to send the
	/// player to scene_forest.
	/// </summary>
	public MiniFrog MiniFrog;

	// CELEBRATION
	[TitleAttribute("AfterForestBoss_Celebration", null, TitleAlignments.Left, true, true)]
	public CamBounds camBounds_Celebration;
    /// <summary>
    /// Second celebration framing: the first bounds are unregistered and this one registered once
    /// Goofy reaches his celebration spot, and this one is unregistered again behind the closed
    /// transition.
    /// </summary>
    public CamBounds camBounds_Celebration2;
	/// <summary>
	/// Goofy starts at the Teleport spot and walks to Pos_CelebrationGoofy once the screen opens.
	/// NPC_FromValley walks to Pos_MountainVillager, later 3 units past it, and ends at the
	/// computer room spot.
	/// </summary>
	public Transform Pos_CelebrationLeader,
	Pos_CelebrationWise,
	Pos_CelebrationPiku,
	Pos_CelebrationGoofy,
	Pos_CelebrationGoofyTeleport,
	Pos_MountainVillager,
	Pos_MountainVillagerCompRoom;
	/// <summary>
	/// Enabled partway through the celebration, or enabled at once when segment 25 or later is
	/// reached without this run having set anything up.
	/// </summary>
	public Villager NPC_FromValley;

	public SceneSO scene_forest;
	/// <summary>
	/// Receives this coroutine's hasBeenSetup flag before StartEvent is called on it.
	/// </summary>
	public Event_Metro_MissionMountain script_MissionMountain;

	/// <summary>
	/// Checks the segment three times in order, 23, then 24, then 25 or more, so one run can fall
	/// through from one branch into the next. Each staged branch waits on the transition module and
	/// on dialogue completion before it returns player input.
	/// </summary>
	public override IEnumerator EventsCoroutine()
	{
		// Set true by the segment 23 and 24 branches; read by the segment 24 check and handed to
		// the mountain script.
		bool hasBeenSetup = false;
		if(MainStory_Manager.S.CurrentSegment == 23)
		{
			// Decides whether the failure scene plays: true only when the last scene that ran is
			// the forest boss scene.
			bool comesFromBoss = GameManager.LastRuntimePlayedScene.Equals(Scene_ForestBoss.SceneName);

			// Same briefing layout as the one rebuilt after the celebration, but with the forest
			// boss instruction sprite, dialogues and workshop wrapper.
			Sprite_ForestBossInstructions.enabled = true;

			// Teleporting and then walking to the same transform makes that spot the Leader's walk
			// target as well as its position.
			NPC_Leader.Teleport(Position_Whiteboard, true);
			NPC_Leader.WalkTo(Position_Whiteboard);
			NPC_Leader.SetDialogues(dial_forestBossExplain);
			NPC_Leader.canTalk = true;
			NPC_Wise.SetDialogues(dial_workshop_forestBoss);
			NPC_Wise.canTalk = true;
			NPC_Wise.Teleport(Position_Workshop, true);
            NPC_Wise.wanderRect = Bounds_Workshop;
            NPC_Wise.BehaviorStart_Wander();
			Wrapper_WorkshopForestBoss.SetActive(true);
			
			if(comesFromBoss)
			{
                // Bounds are set instantly rather than blended, so the camera is already framing
                // the beds when the transition reveals the scene.
                LevelSpecific.S.PikuCam.InstantBounds(camBounds_Beds);

                piku.Teleport(Pos_BossRespawn, true);
                piku.WalkTo(Pos_BossRespawn, direction.right);
                NPC_Goofy.Teleport(Pos_NearBed, true);
                NPC_Goofy.WalkTo(Pos_NearBed, direction.left);
                NPC_Goofy.LookIntenselyAt(piku);

                // Holds the dialogue until the scene transition has finished, so it doesn't start
                // on a covered screen.
                while (TransitionModule.S.isPlaying)
                    yield return null;

                yield return NPC_Goofy._WaitForDialogue(dial_BossFailed, piku, DialMove.Talker);
                NPC_Goofy.LookStopIntense();
                NPC_Goofy.WalkTo(Position_Computers, direction.right);

                // Goofy walks toward the computers and is teleported there only once his body,
                // legs included, has left the camera view, so the jump is never seen.
                while(LevelSpecific.S.PikuCam.IsVisible(NPC_Goofy.BoundsWithLegs))
                    yield return null;

                NPC_Goofy.Teleport(Position_Computers, true);
                NPC_Goofy.wanderRect = Bounds_Computers;
                NPC_Goofy.BehaviorStart_Wander();

                // Input is returned only after Goofy is out of shot.
                piku.PlayerInput();

            }

			// The attempt counter defaults to 0 when nothing is stored, so a first visit keeps the
			// MiniFrog hidden.
			if(DataManager.Get<int>("ForestBoss_Attempts", 0) > 0)
			{
				MiniFrog.gameObject.SetActive(true);
				MiniFrog.Scene_ToTeleport = scene_forest;
			}

            // Runs on both paths, so Goofy also starts wandering at the computers when the player
            // didn't arrive from the boss.
            NPC_Goofy.Teleport(Position_Computers, true);
            NPC_Goofy.wanderRect = Bounds_Computers;
            NPC_Goofy.BehaviorStart_Wander();

			hasBeenSetup = true;
		}
		// The celebration cutscene. Everyone is teleported into place and set to happy dancing,
		// the camera bounds are set, and then the branch waits for the transition before any
		// dialogue.
		if(MainStory_Manager.S.CurrentSegment == 24 && !hasBeenSetup)
		{
			NPC_Leader.Teleport(Pos_CelebrationLeader, true);
			NPC_Wise.Teleport(Pos_CelebrationWise, true);
			NPC_Leader.WalkTo(Pos_CelebrationLeader, direction.left);
			NPC_Wise.WalkTo(Pos_CelebrationWise, direction.right);
			piku.Teleport(Pos_CelebrationPiku, true);
			piku.WalkTo(Pos_CelebrationPiku, direction.none);
			NPC_Goofy.Teleport(Pos_CelebrationGoofyTeleport, true);
			NPC_Goofy.WalkTo(Pos_CelebrationGoofyTeleport, direction.none);
			// Talking is turned off for the three villagers during the cutscene and turned back on
			// in the layout after it.
			NPC_Goofy.canTalk = false;
			NPC_Leader.canTalk = false;
			NPC_Wise.canTalk = false;

			NPC_Leader.LookIntenselyAt(piku);
			NPC_Wise.LookIntenselyAt(piku);

			NPC_Leader.Act(expressionEnum.happy);
			NPC_Wise.Act(expressionEnum.happy);

			NPC_Leader.Dance(true, 144);
			NPC_Wise.Dance(true, 144);

			yield return null;
			LevelSpecific.S.PikuCam.InstantBounds(camBounds_Celebration);

			while(TransitionModule.S.isPlaying)
				yield return null;

			NPC_Goofy.WalkTo(Pos_CelebrationGoofy, direction.left);
			piku.LookIntenselyAt(NPC_Leader);
			yield return NPC_Leader._WaitForDialogue(dial_forestBossCeleb1, piku);
			piku.LookIntenselyAt(NPC_Wise);
			NPC_FromValley.Enable();
			NPC_FromValley.LookIntenselyAt(piku);
			yield return NPC_Wise._WaitForDialogue(dial_forestBossCeleb2, piku);
			piku.LookIntenselyAt(NPC_Leader);
			NPC_FromValley.WalkTo(Pos_MountainVillager, direction.right);
			yield return NPC_Leader._WaitForDialogue(dial_forestBossCeleb3, piku);
			// The camera framing swaps only after Goofy, sent walking before the first dialogue,
			// has reached Pos_CelebrationGoofy.
			while(!NPC_Goofy.onTarget)
				yield return null;

			camBounds_Celebration.ForceUnregister();
			camBounds_Celebration2.ForceRegister();

			// NPC_FromValley was sent walking during dialogue 3; the reaction below starts only
			// once it has arrived.
			while(!NPC_FromValley.onTarget)
				yield return null;

			LookingHelpers.MakeThemAllLookIntensely(NPC_FromValley, piku, NPC_Wise, NPC_Leader, NPC_Goofy);
			NPC_Goofy.Dance(false);
			NPC_Leader.Dance(false);
			NPC_Wise.Dance(false);

			// Everyone turns and jumps in surprise at the newcomer. The shakes started here are
			// stopped one by one later with FX_KillShake.
			piku.BehaviorStart_StickTo(direction.left);
			NPC_Goofy.BehaviorStart_StickTo(direction.left);
			NPC_Wise.BehaviorStart_StickTo(direction.left);
			NPC_Leader.BehaviorStart_StickTo(direction.left);

			NPC_Goofy.Jump();
			NPC_Leader.Jump();
			NPC_Wise.Jump();
			piku.Jump();

			piku.Act(expressionEnum.surprised, 0.2f);
			NPC_Goofy.Act(expressionEnum.surprised);
			NPC_Wise.Act(expressionEnum.surprised);
			NPC_Leader.Act(expressionEnum.surprised);

			NPC_Goofy.FX_Shake(0.075f, 0.075f);
			NPC_Wise.FX_Shake(0.075f, 0.075f);
			NPC_Leader.FX_Shake(0.075f, 0.075f);

			yield return NPC_FromValley._WaitForDialogue(dial_forestBossCeleb9, piku, DialMove.NoneAndNoDirection);
			yield return NPC_Goofy._WaitForDialogue(dial_forestBossCeleb10, NPC_FromValley, DialMove.NoneAndNoDirection);
			yield return NPC_Leader._WaitForDialogue(dial_forestBossCeleb11, NPC_FromValley, DialMove.NoneAndNoDirection);
			yield return NPC_Wise._WaitForDialogue(dial_forestBossCeleb12, NPC_FromValley, DialMove.NoneAndNoDirection);

			// Leader and Goofy argue. Both stop shaking and look at each other, and their
			// expressions are reset once dialogue 14 finishes.
			NPC_Leader.LookIntenselyAt(NPC_Goofy);
			NPC_Leader.FX_KillShake();
			NPC_Leader.Act(expressionEnum.mad);
			NPC_Goofy.LookIntenselyAt(NPC_Leader);
			NPC_Goofy.FX_KillShake();
			yield return NPC_Leader._WaitForDialogue(dial_forestBossCeleb13, NPC_Goofy, DialMove.NoneAndNoDirection);
			yield return NPC_Goofy._WaitForDialogue(dial_forestBossCeleb14, NPC_Leader, DialMove.NoneAndNoDirection);
			NPC_Goofy.Act(expressionEnum.none);
			NPC_Leader.Act(expressionEnum.none);
			LookingHelpers.MakeThemAllLookIntensely(NPC_FromValley, piku, NPC_Wise, NPC_Leader, NPC_Goofy);
			piku.BehaviorStart_StickTo(direction.left);
			yield return NPC_FromValley._WaitForDialogue(dial_forestBossCeleb15, piku);
			NPC_Wise.FX_KillShake();
			NPC_Leader.BehaviorStart_StickTo(direction.right);
			NPC_Leader.Act(expressionEnum.passive);
			NPC_Leader.LookIntenselyAt(NPC_Goofy);
			yield return NPC_Goofy._WaitForDialogue(dial_forestBossCeleb16, NPC_Leader, DialMove.NoneAndNoDirection);
			NPC_Leader.LookIntenselyAt(NPC_FromValley);
			NPC_Leader.BehaviorStart_StickTo(direction.left);
			NPC_Leader.Act(expressionEnum.none);
			NPC_Wise.Act(expressionEnum.none);
			yield return NPC_FromValley._WaitForDialogue(dial_forestBossCeleb17, NPC_Leader);
			yield return NPC_Wise._WaitForDialogue(dial_forestBossCeleb18, NPC_FromValley);
			yield return NPC_FromValley._WaitForDialogue(dial_forestBossCeleb19, NPC_Wise);
			// Moves the newcomer a further 3 units to the right. The wait before dialogue 22 holds
			// until it gets there.
			NPC_FromValley.WalkTo((Vector2)(Pos_MountainVillager.position + Vector3.right * 3f), direction.right);

			LookingHelpers.MakeThemAllLookIntensely(NPC_Goofy, piku, NPC_Wise, NPC_Leader, NPC_FromValley);
			yield return NPC_Goofy._WaitForDialogue(dial_forestBossCeleb20, NPC_Goofy);
			LookingHelpers.MakeThemAllLookIntensely(NPC_Wise, piku, NPC_Goofy, NPC_Leader, NPC_FromValley);
			// Rotation is locked only for the jump and the dialogue after it, then unlocked. Each
			// later freezeRotation = true is paired the same way, and a body left locked would
			// stay upright for the rest of the scene.
			NPC_Wise.bodyRb.freezeRotation = true;
			NPC_Wise.Jump();
			yield return NPC_Wise._WaitForDialogue(dial_forestBossCeleb21, piku);
			NPC_Wise.bodyRb.freezeRotation = false;
			LookingHelpers.MakeThemAllLookIntensely(NPC_FromValley, piku, NPC_Wise, NPC_Leader, NPC_Goofy);

			while(!NPC_FromValley.onTarget)
				yield return null;

			yield return NPC_FromValley._WaitForDialogue(dial_forestBossCeleb22, piku);
			yield return NPC_Leader._WaitForDialogue(dial_forestBossCeleb23, NPC_FromValley);
			yield return NPC_FromValley._WaitForDialogue(dial_forestBossCeleb24, piku);
			yield return NPC_Goofy._WaitForDialogue(dial_forestBossCeleb25, NPC_FromValley);
			yield return NPC_FromValley._WaitForDialogue(dial_forestBossCeleb26, piku);

			// Short pause before everyone turns to Piku for the Leader's final lines.
			yield return Yields.WaitForASemiSec;

			LookingHelpers.MakeThemAllLookIntensely(piku, NPC_FromValley, NPC_Goofy, NPC_Leader, NPC_Wise);

			yield return NPC_Leader._WaitForDialogue(dial_forestBossCeleb27, piku);

			// Dancing spreads across speakers in turn, Wise, then Goofy and the newcomer, then the
			// Leader and Piku, each one tied to the next dialogue.
			NPC_Wise.Act(expressionEnum.happy);
			NPC_Wise.Jump();
			NPC_Wise.bodyRb.freezeRotation = true;
			NPC_FromValley.Act(expressionEnum.excited);
			NPC_Wise.Dance(true, 144);

			yield return NPC_Wise._WaitForDialogue(dial_forestBossCeleb28, piku);

			NPC_Wise.bodyRb.freezeRotation = false;
			NPC_Goofy.Act(expressionEnum.happy);
			NPC_Goofy.bodyRb.freezeRotation = true;
			NPC_Goofy.Jump();
			NPC_FromValley.Dance(true, 144);
			NPC_Goofy.Dance(true, 144);

			yield return NPC_Goofy._WaitForDialogue(dial_forestBossCeleb29, piku);
			NPC_Goofy.bodyRb.freezeRotation = false;

			NPC_Leader.Dance(true, 144);
			NPC_Leader.LookIntenselyAt(NPC_FromValley);
			piku.Dance(true, 144);

			yield return NPC_FromValley._WaitForDialogue(dial_forestBossCeleb30, piku);

			yield return Yields.WaitForASec;

			// Closes the transition and waits for it to finish, so the segment change and the
			// rearrangement below happen off screen.
			TransitionModule.S.Close();

			while(TransitionModule.S.isPlaying)
				yield return null;

			camBounds_Celebration2.ForceUnregister();
			// Advances the story to segment 25 while the screen is covered.
			MainStory_Manager.S.StartNewSegment(25, false);

			// Clears every intense look, dance and expression left over from the celebration, so
			// nothing carries into the new layout.
			piku.LookStopIntense();
			NPC_FromValley.LookStopIntense();
			NPC_Goofy.LookStopIntense();
			NPC_Wise.LookStopIntense();
			NPC_Leader.LookStopIntense();

			NPC_FromValley.Dance(false);
			NPC_Goofy.Dance(false);
			NPC_Leader.Dance(false);
			NPC_Wise.Dance(false);
			piku.Dance(false);

			NPC_FromValley.Act(expressionEnum.none);
			NPC_Goofy.Act(expressionEnum.none);
			NPC_Leader.Act(expressionEnum.none);
			NPC_Wise.Act(expressionEnum.none);
			piku.Act(expressionEnum.none);

			// Rebuilds the briefing layout with mountain boss dialogues. The newcomer is added in
			// the computer room, and Goofy gets a talkable dialogue alongside his wander.
			NPC_Leader.Teleport(Position_Whiteboard, true);
			NPC_Leader.WalkTo(Position_Whiteboard);
			NPC_Leader.SetDialogues(dial_mountainBossExplain);
			NPC_Leader.canTalk = true;
			NPC_Wise.SetDialogues(dial_workshop_mountainBoss);
			NPC_Wise.canTalk = true;
			NPC_Wise.Teleport(Position_Workshop, true);
            NPC_Wise.wanderRect = Bounds_Workshop;
            NPC_Wise.BehaviorStart_Wander();

			NPC_FromValley.Teleport(Pos_MountainVillagerCompRoom, true);
			NPC_FromValley.SetDialogues(dial_mountainVillagerBefMountain);
			NPC_FromValley.canTalk = true;
			NPC_FromValley.WalkTo(Pos_MountainVillagerCompRoom);

			NPC_Goofy.Teleport(Position_Computers, true);
            NPC_Goofy.wanderRect = Bounds_Computers;
            NPC_Goofy.BehaviorStart_Wander();
			NPC_Goofy.SetDialogues(dial_GoofyBefMountain);
			NPC_Goofy.canTalk = true;
			
			Sprite_MountainBossInstructions.enabled = true;
			Wrapper_WorkshopMountainBoss.SetActive(true);

			// Waits a second, opens the transition and waits for it to finish before giving
			// control back to the player.
			yield return Yields.WaitForASec;
			TransitionModule.S.Open();

			while(TransitionModule.S.isPlaying)
				yield return null;

			piku.PlayerInput();
			hasBeenSetup = true;
		}
		// When hasBeenSetup is false, nothing here enabled the newcomer, so it is enabled before
		// the mountain script starts. The flag is passed on so that script can skip placing
		// characters this run already placed.
		if(MainStory_Manager.S.CurrentSegment >= 25)
		{
			if(!hasBeenSetup)
				NPC_FromValley.Enable();
			
			script_MissionMountain.hasBeenSetup = hasBeenSetup;
			script_MissionMountain.StartEvent();
		}
		yield break;
	}

	/// <summary>
	/// Static dialogue handles keyed by a string id with the SceneSpecific type, shared by every
	/// instance of this script and assigned to NPCs through SetDialogues or played with
	/// _WaitForDialogue.
	/// </summary>
	private static readonly dialogueSegment dial_forestBossExplain = new dialogueSegment("forestBoss_question", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_vrRoomAsk = new dialogueSegment("vrRoom_startTraining", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_vrRoomEnd = new dialogueSegment("vrRoom_endTraining", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_vrRoomCancel = new dialogueSegment("vrRoom_cancelTraining", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_vrRoomSorry = new dialogueSegment("vrRoom_sorry", dialogueType.SceneSpecific);

	/// <summary>
	/// Played by Goofy beside the bed when the player comes back from the forest boss.
	/// </summary>
	private static readonly dialogueSegment dial_BossFailed = new dialogueSegment("forestBoss_fail", dialogueType.SceneSpecific);

	/// <summary>
	/// Celebration lines numbered in play order. Each _WaitForDialogue call sets the speaker and
	/// the listener for one of them.
	/// </summary>
	private static readonly dialogueSegment dial_forestBossCeleb1 = new dialogueSegment("forestBoss_celeb1", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb2 = new dialogueSegment("forestBoss_celeb2", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb3 = new dialogueSegment("forestBoss_celeb3", dialogueType.SceneSpecific);
	
	private static readonly dialogueSegment dial_forestBossCeleb4 = new dialogueSegment("forestBoss_celeb4", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb5 = new dialogueSegment("forestBoss_celeb5", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb6 = new dialogueSegment("forestBoss_celeb6", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb7 = new dialogueSegment("forestBoss_celeb7", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb8 = new dialogueSegment("forestBoss_celeb8", dialogueType.SceneSpecific);
	
	private static readonly dialogueSegment dial_forestBossCeleb9 = new dialogueSegment("forestBoss_celeb9", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb10 = new dialogueSegment("forestBoss_celeb10", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb11 = new dialogueSegment("forestBoss_celeb11", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb12 = new dialogueSegment("forestBoss_celeb12", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb13 = new dialogueSegment("forestBoss_celeb13", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb14 = new dialogueSegment("forestBoss_celeb14", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb15 = new dialogueSegment("forestBoss_celeb15", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb16 = new dialogueSegment("forestBoss_celeb16", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb17 = new dialogueSegment("forestBoss_celeb17", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb18 = new dialogueSegment("forestBoss_celeb18", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb19 = new dialogueSegment("forestBoss_celeb19", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb20 = new dialogueSegment("forestBoss_celeb20", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb21 = new dialogueSegment("forestBoss_celeb21", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb22 = new dialogueSegment("forestBoss_celeb22", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb23 = new dialogueSegment("forestBoss_celeb23", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb24 = new dialogueSegment("forestBoss_celeb24", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb25 = new dialogueSegment("forestBoss_celeb25", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb26 = new dialogueSegment("forestBoss_celeb26", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb27 = new dialogueSegment("forestBoss_celeb27", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb28 = new dialogueSegment("forestBoss_celeb28", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb29 = new dialogueSegment("forestBoss_celeb29", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_forestBossCeleb30 = new dialogueSegment("forestBoss_celeb30", dialogueType.SceneSpecific);

	/// <summary>
	/// Given to the Leader for the whiteboard in the segment 25 layout.
	/// </summary>
	private static readonly dialogueSegment dial_mountainBossExplain = new dialogueSegment("mountainBoss_question", dialogueType.SceneSpecific);
    
	private static readonly dialogueSegment dial_GoofyBefMountain = new dialogueSegment("mountainBoss_VrRoom", dialogueType.SceneSpecific);

	private static readonly dialogueSegment dial_mountainVillagerBefMountain = new dialogueSegment("mountainBoss_valleyGuy", dialogueType.SceneSpecific);

    /// <summary>
    /// Workshop dialogues given to the Wise NPC: the forest one in segment 23 and the mountain one
    /// after the celebration.
    /// </summary>
    private static readonly dialogueSegment dial_workshop_forestBoss = new dialogueSegment("workshop_forestBoss", dialogueType.SceneSpecific);

    private static readonly dialogueSegment dial_workshop_mountainBoss = new dialogueSegment("workshop_mountainBoss", dialogueType.SceneSpecific);
}

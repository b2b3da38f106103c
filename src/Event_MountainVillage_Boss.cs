/*
 * Sets up the village for the giant robot boss according to the main story segment. Segment 26 is
 * moved on to 27. In 27 the scene is staged with thunder, umbrella hats and the waiting robot; the
 * coroutine waits for Piku to kick the robot, then plays dialogue and moves to the boss scene.
 * Later segments get open flowers and sunny weather, and from 47 on they also get the destroyed
 * house, the repair robots and the open intro door.
 */
using System.Collections;
using Pikuniku.Event;
using UnityEngine;

public class Event_MountainVillage_Boss : EventScript
{
	private static readonly dialogueSegment dial_beforeBoss = new dialogueSegment("robot_bossLaunch", dialogueType.SceneSpecific);

	public Piku piku;

	public WeatherManager weatherManager;

	public GameObject[] UmbrellaHats;

	public MountainVillage_GiantRobot giantRobot;

	public Villager villager;

	public Transform lookTarget_giantRobot;

	public MayorRobot_NoLegs miniRobot;

	public CamBounds camBounds_beforeBoss;

	public SceneSO Scene_Boss;

	public GameObject Flowers_Closed;

	public GameObject Flowers_Open;

	public Villager villagerInBunker;

	[Header("AfterEnd")]
	public Villager villager_library;

	public MayorRobot mayorRobot1;

	public MayorRobot mayorRobot2;

	public Villager villager_Eli;

	public Mesh mesh_destroyedHouse;

	public Collider2D houseCollider_normal;

	public Collider2D houseCollider_Destroyed;

	public MeshRenderer meshRenderer_beam;

	public MeshFilter meshFilter_destroyedHouse;

	public GameObject wrapper_repairRobots;

	public Villager villager_toDisable;

	public KickableDoor door_intro;

	public GameObject[] toDeactivate;

	public override IEnumerator EventsCoroutine()
	{
		// Records whether the segment-27 block staged the scene, so the later-segment block does
		// not apply its own look over it.
		bool hasBeenSetup = false;
		if (MainStory_Manager.S.CurrentSegment == 26)
		{
			// Moving 26 to 27 lets the next check run the boss lead-in on this same load.
			MainStory_Manager.S.StartNewSegment(27, true);
		}
		if (MainStory_Manager.S.CurrentSegment == 27)
		{
			if (!hasBeenSetup)
			{
				villagerInBunker.Disable();
				Flowers_Closed.SetActive(value: false);
				Flowers_Open.SetActive(value: true);
				weatherManager.SwitchState(WeatherManager.WeatherState.THUNDER);
				for (int j = 0; j < UmbrellaHats.Length; j++)
				{
					UmbrellaHats[j].SetActive(value: true);
				}
				giantRobot.Launch_BossWaiting();
				villager.Enable();
				hasBeenSetup = true;
			}
			// Polls once per frame until the robot's kick module has counted a kick.
			while (giantRobot.km.kickedCount == 0)
			{
				yield return null;
			}
			giantRobot.Launch_Kicked();
			PikuCamera_SinglePlayer.S.AddTarget(lookTarget_giantRobot);
			piku.BehaviorStart_StickToWithOrientation(giantRobot.km.selfTransform);
			piku.LookIntenselyAt(miniRobot);
			camBounds_beforeBoss.ForceRegister();
			// Two waits in a row give a pause before the robot's dialogue.
			yield return Yields.WaitForASec;
			yield return Yields.WaitForASemiSec;
			yield return miniRobot._WaitForDialogue(dial_beforeBoss, piku, DialMove.None);
			TransitionModule.S.SceneTransition_Smooth(Scene_Boss.SceneName, true, TransitionType.PRETTY_LITTLE_CIRCLES, 1.3f, null);
		}
		// Applies the after-boss look when the lead-in was not staged in this run.
		if (MainStory_Manager.S.CurrentSegment > 27 && !hasBeenSetup)
		{
			// The bunker villager is disabled only for segments 28 to 46; from 47 on it is left as
			// it is.
			if (MainStory_Manager.S.CurrentSegment < 47)
			{
				villagerInBunker.Disable();
			}
			Flowers_Closed.SetActive(value: false);
			Flowers_Open.SetActive(value: true);
			weatherManager.SwitchState(WeatherManager.WeatherState.SUNNY);
		}
		// Stacks on the block above: for example, segment 50 gets the sunny open-flower setup and
		// then the destroyed house.
		if (MainStory_Manager.S.CurrentSegment >= 47)
		{
			villager_library.Disable();
			meshRenderer_beam.enabled = true;
			// The mesh and the two colliders change together, so the house's look and its
			// collision shape match.
			meshFilter_destroyedHouse.sharedMesh = mesh_destroyedHouse;
			houseCollider_normal.enabled = false;
			houseCollider_Destroyed.enabled = true;
			wrapper_repairRobots.SetActive(value: true);
			for (int i = 0; i < toDeactivate.Length; i++)
			{
				toDeactivate[i].SetActive(value: false);
			}
			door_intro.InstantOpen();
		}
	}
}

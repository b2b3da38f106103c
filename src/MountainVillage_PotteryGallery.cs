/*
 * Runs the pottery gallery scene. Once the player enters the house and any transition ends, a
 * slime greets them, with a different line if the pots were broken before. Each pot reports its
 * destruction to OnPotteryDestroyed, which raises destroyedCount. The coroutine waits for counts
 * 1, 2, 4 and 6 and changes the slime's dialogue and expression at each. The first time six pots
 * break it unlocks the achievement, saves a flag and shows the trophy. The count is not saved, so
 * each visit starts again at zero.
 */
using Pikuniku;
using Pikuniku.Achievements;
using Pikuniku.Event;
using Pikuniku.Persistence;
using System.Collections;
using UnityEngine;

public class MountainVillage_PotteryGallery : EventScript
{
	public Piku piku;
	public MountainVillage_Slime slime;
	public EventTrigger trigger_insideHouse;

	public MountainVillage_Pottery[] potteries;
	public GameObject gameobject_trophy;
	private const string ID_DestroyedPotteries = "destroyedPotteries";

	private bool hasDestroyedPotteries;
	private int destroyedCount;

	private static readonly dialogueSegment dial_potteryStart = new dialogueSegment("potteryStart", dialogueType.SceneSpecific);
	private static readonly dialogueSegment dial_potteryReminder = new dialogueSegment("potteryReminder", dialogueType.SceneSpecific);
	private static readonly dialogueSegment dial_potteryAcc1 = new dialogueSegment("potteryAcc1", dialogueType.SceneSpecific);
	private static readonly dialogueSegment dial_potteryAcc2 = new dialogueSegment("potteryAcc2", dialogueType.SceneSpecific);
	private static readonly dialogueSegment dial_potteryAcc3 = new dialogueSegment("potteryAcc3", dialogueType.SceneSpecific);
	private static readonly dialogueSegment dial_potteryAcc4 = new dialogueSegment("potteryAcc4", dialogueType.SceneSpecific);
	private static readonly dialogueSegment dial_potteryAgain = new dialogueSegment("pottery_again", dialogueType.SceneSpecific);

	public override void Start()
	{
		base.Start();

		// The saved flag chooses the greeting, shows the trophy straight away, and stops the
		// achievement from being granted again.
		hasDestroyedPotteries = DataManager.Get(ID_DestroyedPotteries, false);

		if (hasDestroyedPotteries)
		{
			gameobject_trophy.SetActive(true);
		}

		for (int i = 0; i < potteries.Length; i++)
		{
			potteries[i].Event_OnPotteryDestroyed += OnPotteryDestroyed;
		}
	}

	public override IEnumerator EventsCoroutine()
	{
		yield return trigger_insideHouse.WaitUntilInside(piku);

		while (TransitionModule.S.isPlaying)
		{
			yield return null;
		}

		if (hasDestroyedPotteries)
		{
			yield return slime._WaitForDialogue(dial_potteryAgain, piku);
		}
		else
		{
			yield return slime._WaitForDialogue(dial_potteryStart, piku);
		}

		slime.SetDialogues(new dialogueSegment[] { dial_potteryReminder });
		slime.canTalk = true;

		// Thresholds can be passed in the same frame: if the count jumps from 0 to 3, Acc1 is set
		// and then Acc2 at once, without a frame in between.
		while (destroyedCount == 0)
		{
			yield return null;
		}

		slime.SetDialogues(new dialogueSegment[] { dial_potteryAcc1 });
		slime.canTalk = true;

		while (destroyedCount < 2)
		{
			yield return null;
		}

		slime.SetDialogues(new dialogueSegment[] { dial_potteryAcc2 });
		slime.Act(expressionEnum.none);
		slime.canTalk = true;

		while (destroyedCount < 4)
		{
			yield return null;
		}

		slime.SetDialogues(new dialogueSegment[] { dial_potteryAcc3 });
		slime.Act(expressionEnum.sad);
		slime.canTalk = true;

		while (destroyedCount < 6)
		{
			yield return null;
		}

		slime.SetDialogues(new dialogueSegment[] { dial_potteryAcc4 });
		slime.Act(expressionEnum.sad);
		slime.canTalk = true;

		// Only a first full clear grants the achievement and writes the flag; repeat visits just
		// get the final dialogue.
		if (!hasDestroyedPotteries)
		{
			AchievementManager.S.PotteriesBroken(true);
			DataManager.Set(ID_DestroyedPotteries, true);
			gameobject_trophy.SetActive(true);
		}
	}

	private void OnPotteryDestroyed()
	{
		destroyedCount += 1;
	}
}

/*
 * Kicking the bottle fires the LAUNCH animator trigger and turns off further kicks. Bump makes the
 * target villager look surprised and dab, and enables this component so Update returns the
 * villager to a neutral expression two seconds later and sets isDone.
 */
using UnityEngine;

public class Metro_ChampagneBottle : MonoBehaviour
{
	public Animator animator;

	private static string Trigger_STRING = "LAUNCH";

	private int AnimID;

	public KickModule km_bottle;

	public Collider2D bottleCollider;

	public Villager villagerTarget;

	public SFX_Object SFX_Pop;

	private float timeToNeutral;

	public bool isDone;

	private void Start()
	{
		AnimID = Animator.StringToHash(Trigger_STRING);
		km_bottle.Event_Kicked += Launch;
		// Starts disabled because timeToNeutral is still 0, and Update would otherwise reset the
		// villager and set isDone on the first frame.
		base.enabled = false;
	}

	public void Launch(NPC npc, Vector2 position, Vector2 direction)
	{
		animator.SetTrigger(AnimID);
		km_bottle.enabled = false;
	}

	public void Bump()
	{
		villagerTarget.Act(expressionEnum.passive);
		villagerTarget.Act(expressionEnum.surprised, 1f);
		villagerTarget.Dab();
		timeToNeutral = Time.time + 2f;
		base.enabled = true;
	}

	private void Update()
	{
		if (!(Time.time < timeToNeutral))
		{
			villagerTarget.Act(expressionEnum.none);
			base.enabled = false;
			isDone = true;
		}
	}

	public void SetDone()
	{
		isDone = true;
	}

	public void PlayPop()
	{
		GameManager.SoundSystem.PlayW_SFX(SFX_Pop, km_bottle.rb.position);
	}
}

/*
 * Keeps its action module off until Piku first enters the trigger, which also unfolds the rope
 * once.
 */
using UnityEngine;

public class MountainVillage_SpiderAway : MonoBehaviour
{
	public bool alreadyThere;

	public PhysicLine rope;

	public ActionModule actionMod;

	public void Start()
	{
		actionMod.enabled = false;
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (!alreadyThere && collision.IsPiku())
		{
			rope.Unfold();
			actionMod.enabled = true;
			alreadyThere = true;
		}
	}
}

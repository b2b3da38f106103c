/*
 * Keeps a static instance and lends out pooled capsules to track NPCs.
 */
using UnityEngine;

public class PositionIndicator_Manager : MonoBehaviour
{
	public PositionIndicator_Capsule[] capsules;
	public NPC debugNPC;

	public static PositionIndicator_Manager S;

	public void ForceStop()
    {
		for (int i = 0; i < capsules.Length; i++)
		{
			if(capsules[i].active)
            {
				capsules[i].Stop();
            }
		}
    }

	void Awake()
	{
		S = this;
	}

	public void Start()
    {
        if (debugNPC != null)
		{
			Launch(debugNPC);
		}
    }

	/// <summary>
	/// Takes the first inactive capsule. When every capsule is busy, it logs and returns null, so
	/// callers must handle null.
	/// </summary>
	public PositionIndicator_Capsule Launch(NPC npc)
	{
		int index = -1;

		for (int i = 0; i < capsules.Length; i++)
        {
			if (!capsules[i].active)
			{
				index = i;
				break;
			}
        }
		if (index != -1)
		{
			capsules[index].Launch(npc);
			return capsules[index];
		}
		Debug.Log("NO CAPSULE AVAILABLE!!! WHAT!!!");
		return null;
	}
}

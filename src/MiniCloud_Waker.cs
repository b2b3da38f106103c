/*
 * Keeps the listed clouds disabled until the special platform activates, then enables them all and
 * unregisters from the platform.
 */
using UnityEngine;

public class MiniCloud_Waker : MonoBehaviour
{
	public MiniCloud[] CloudsToWakeUp;

	public SpecialPlatform specialPlatform;

	public void Start()
	{
		specialPlatform.ActivationEvent += WakeUp;
		for (int i = 0; i < CloudsToWakeUp.Length; i++)
		{
			CloudsToWakeUp[i].enabled = false;
		}
	}

	public void WakeUp(NPC npc)
	{
		for (int i = 0; i < CloudsToWakeUp.Length; i++)
		{
			CloudsToWakeUp[i].enabled = true;
		}
		specialPlatform.Unregister();
	}
}

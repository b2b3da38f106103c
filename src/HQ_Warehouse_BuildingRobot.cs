/*
 * Plays SFX_Hammer at hammerTarget's position at the moment of the call, passing hammer_multiplier
 * along.
 */
using UnityEngine;

public class HQ_Warehouse_BuildingRobot : MonoBehaviour {

	public Transform hammerTarget;
	public SFX_Object SFX_Hammer;
	public float hammer_multiplier = 0.5f;

	public void PlayHammerSFX() {
		GameManager.SoundSystem.PlayW_SFX (SFX_Hammer, hammerTarget.position, hammer_multiplier);
	}
}

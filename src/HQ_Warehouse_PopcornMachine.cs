/*
 * Plays stairlift sounds and keeps the player of the last up or down sound, so Launch_Stop can
 * halt it while it plays the stop sound at the target's position.
 */
using UnityEngine;

public class HQ_Warehouse_PopcornMachine : MonoBehaviour {

	public SFX_Object SFX_StairliftUp;
	public SFX_Object SFX_StairliftDown;
	public SFX_Object SFX_StairliftStop;

	SoundSystem_SFXPlayer SFX_Player = null;

	public Transform transform_stairliftTarget;

	public void Launch_Up() {
		SFX_Player = GameManager.SoundSystem.PlayW_SFX (SFX_StairliftUp, transform_stairliftTarget);
	}

	public void Launch_Down() {
		SFX_Player = GameManager.SoundSystem.PlayW_SFX (SFX_StairliftDown, transform_stairliftTarget);
	}

	public void Launch_Stop() {
		GameManager.SoundSystem.PlayW_SFX (SFX_StairliftStop, transform_stairliftTarget.position);
		// Only a player that is still playing is stopped. The reference is cleared either way, so
		// a second stop does nothing to it.
		if (SFX_Player != null && SFX_Player.isPlaying) {
			SFX_Player.Stop ();
		}
		SFX_Player = null;
	}
}

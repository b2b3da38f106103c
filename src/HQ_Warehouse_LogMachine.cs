/*
 * Plays the log machine's sounds: a step at the left or right foot position, the machine noise and
 * the log shot. The step sounds use a snapshot of a position, while the machine and shot sounds
 * pass the Transform itself.
 */
using UnityEngine;

public class HQ_Warehouse_LogMachine : MonoBehaviour {

	public SFX_Object SFX_Step;
	public Transform transform_stepL;
	public Transform transform_stepR;

	public SFX_Object SFX_Machine;
	public Transform transform_machine;

	public SFX_Object SFX_ShootLog;
	public Transform transform_shootPos;

	public void Launch_StepL() {
		GameManager.SoundSystem.PlayW_SFX (SFX_Step, transform_stepL.position);
	}
	public void Launch_StepR() {
		GameManager.SoundSystem.PlayW_SFX (SFX_Step, transform_stepR.position);
	}
	public void Launch_Machine() {
		GameManager.SoundSystem.PlayW_SFX (SFX_Machine, transform_machine);
	}

	public void Launch_Shoot() {
		GameManager.SoundSystem.PlayW_SFX (SFX_ShootLog, transform_shootPos);
	}
}

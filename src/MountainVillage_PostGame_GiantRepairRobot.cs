/*
 * Plays SFX_Hammer at the hammer transform's position whenever LaunchHammer is called.
 */
using UnityEngine;

public class MountainVillage_PostGame_GiantRepairRobot : MonoBehaviour
{
	public SFX_Object SFX_Hammer;
	public Transform transform_hammer;

	public void LaunchHammer()
	{
		GameManager.SoundSystem.PlayW_SFX(SFX_Hammer,transform_hammer.position);
	}
}

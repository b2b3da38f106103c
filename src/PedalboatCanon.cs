/*
 * Fires one pooled projectile from the spawner at random intervals, starting five seconds after
 * Start; each shot plays a sound, a recoil, particles and a camera shake.
 */
using UnityEngine;

public class PedalboatCanon : MonoBehaviour
{
	public Transform spawner;
	public AutoJuicer autoJuicer;
	public ParticleSystem particles_pop;
	public PopcornProjectile[] projectiles;

	public float interval_min = 1f;
	public float interval_max = 4.5f;

	public SFX_Object SFX_Shoot;

	private float nextLaunch = 5f;

	public void Start()
	{
        nextLaunch = Time.time + 5;
    }
	private void Update()
	{

        if (Time.time < nextLaunch)
            return;

        Launch();
		nextLaunch = Time.time + Random.Range(interval_min, interval_max);
    }

	public void Launch()
	{
		// The first available projectile in array order is used; if none is available, the call
		// does nothing, not even the sound.
		for (int i = 0; i < projectiles.Length; i++)
		{
            if (projectiles[i].isAvailable)
            {
				GameManager.SoundSystem.PlayW_SFX(SFX_Shoot, spawner.transform.position);
                projectiles[i].Launch(spawner.position);
				autoJuicer.Launch_Position(Vector2.right, 0.3f, AutoJuicer.EasingTypes.CUBIC_OUT);
				particles_pop.Play();
				LevelSpecific.S.PikuCam.Shake(0.2f, 2f);
                break;
            }
		}
	}
	public void ResetProjectiles()
	{
		for (int i = 0; i < projectiles.Length; i++)
		{
			projectiles[i].Disable();
		}
    }
}

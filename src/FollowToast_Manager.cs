/*
 * Coordinates a group of following toasts that kill Piku on contact. Launch spawns them all and
 * enters FOLLOWING. The first contact kills Piku and starts a 0.2-second cooldown, after which
 * every toast disappears. The state then waits until piku.isDead is false, respawns the toasts and
 * follows again. Stop hides them all and turns the manager off.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class FollowToast_Manager : MonoBehaviour
{
	[System.Serializable]
	public class FollowToastWrapper
	{
		public FollowToast toast;
		public Transform spawn;
	}

	public FollowToastWrapper[] toasts;
	public Piku piku;
	public Transform PikuRespawnPosition;

	private float killCooldown = 0.2f;
	public FToastStates CurrentState;

	public enum FToastStates
	{
		DISABLED,
		FOLLOWING,
		KILL_COOLDOWN,
		WAITING_FOR_RESPAWN,
	}
	
	public void Start()
	{
		for(int i = 0; i < toasts.Length; i++)
		{
			 // Every toast reports collisions to this manager.
			 toasts[i].toast.colwpik.OnCollisionEvent += OnCollisionWithPiku;
		}
		
	}

	private void Update()
	{
		switch (CurrentState)
		{
			case FToastStates.DISABLED:
				// Turns itself off, so nothing ticks until Launch.
				enabled = false;
				break;
			case FToastStates.FOLLOWING:
				break;
			case FToastStates.KILL_COOLDOWN:
				if (killCooldown <= 0)
				{
					DisappearAll();
					CurrentState = FToastStates.WAITING_FOR_RESPAWN;
				}
				else
					killCooldown -= Time.deltaTime;
				break;
			case FToastStates.WAITING_FOR_RESPAWN:
				// Polls the `piku` field set in the inspector, not the instance passed to the
				// collision handler.
				if (!piku.isDead)
				{
					SpawnAll();
					CurrentState = FToastStates.FOLLOWING;
				}
				break;
		}
	}


	public void OnCollisionWithPiku(Piku piku)
	{
		// Contacts outside FOLLOWING are ignored, so several toasts touching at once cause only
		// one kill.
		if (CurrentState != FToastStates.FOLLOWING)
		{
			return;
		}
		piku.Kill(PikuRespawnPosition.position);
		// The timer is reset here because Update counts it down to zero or below.
		killCooldown = 0.2f;
		CurrentState = FToastStates.KILL_COOLDOWN;
	}

	[ButtonAttribute(ButtonSizes.Small)]
	public void Launch()
	{
		SpawnAll();
		killCooldown = 0f;
		CurrentState = FToastStates.FOLLOWING;
		enabled = true;
	}
	[ButtonAttribute(ButtonSizes.Small)]
	public void Stop()
	{
		DisappearAll();
		CurrentState = FToastStates.DISABLED;
		enabled = false;
	}

	public void DisappearAll()
	{
		for(int i = 0; i < toasts.Length; i++)		
			toasts[i].toast.Disappear();
		
	}

	public void SpawnAll()
	{
		for(int i = 0; i < toasts.Length; i++)	
			toasts[i].toast.Appear(toasts[i].spawn.position); 
	}
}

/*
 * Plays a drop sound where a particle from part hits another object. Only the first collision
 * event of each call is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class IntroCave_WaterDrop : MonoBehaviour {

	public SFX_Object SFX_Drop;
	public ParticleSystem part;
	/// <summary>
	/// The list is reused across calls, so collisions do not allocate a new list each time.
	/// </summary>
	List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>(4);

	void OnParticleCollision(GameObject other) {
		int numCollisionEvents = part.GetCollisionEvents(other, collisionEvents);
		if (numCollisionEvents <= 0) {
			return;
		}

		GameManager.SoundSystem.PlayW_SFX (SFX_Drop, collisionEvents [0].intersection);
	}
}

/*
 * Only holds a particle system and a prefab, with no behaviour.
 */
using UnityEngine;

public class ParticleToGameobjects : MonoBehaviour {
	public ParticleSystem ps;
	public GameObject prefab;
}

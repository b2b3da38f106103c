/*
 * Breaks the pot when the whole pot lands or is struck with a vertical relative speed above 15.
 * The direction passed is zero, so direction.x < 0 is false and all pieces get a rightward push.
 */
using UnityEngine;

public class MountainVillage_Pottery_Full : MonoBehaviour
{
	public MountainVillage_Pottery pottery;

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (pottery.isDestroyed) return;

		float velocityDifference = collision.relativeVelocity.y;

		if (Mathf.Abs(velocityDifference) > 15.0f)
		{
			pottery.Explode(LevelSpecific.S.Piku, pottery.rb.position,Vector2.zero);
		}
	}
}

/*
 * Breakable pot that swaps its whole mesh for a set of physics pieces when kicked or hit hard.
 * Explode hides the whole pot, places each piece at the pot's pose, turns it on and pushes it with
 * a random impulse away from the hit side. It then raises Event_OnPotteryDestroyed, which the
 * gallery counts. ResetPottery restores everything using the start position recorded in Start. The
 * parts_rb, parts_colliders and parts_meshRenderer arrays are read with the same index, so they
 * must match in length and order.
 */
using Pikuniku;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

public class MountainVillage_Pottery : MonoBehaviour
{
	public MeshRenderer meshRenderer_full;

	public Rigidbody2D rb;

	public KickModule km;
	public Collider2D collido;

	public Rigidbody2D[] parts_rb;
	public MeshRenderer[] parts_meshRenderer;
	public Collider2D[] parts_colliders;
	public Vector2[] parts_startPositions;

	private Vector2 startPosition;
	private Vector2 forceDirection;

	public bool isDestroyed;

	public Action Event_OnPotteryDestroyed;

	public float minForce = 5.0f;
	public float maxForce = 15.0f;

	public SFX_Object SFX_OnDestroy;

	private void Start()
	{
		km.Event_Kicked += Explode;
		startPosition = rb.position;
	}

	public void Parts_DisableRb(bool shouldBeEnabled)
	{
		// True makes the pieces dynamic and clears their motion; false makes them kinematic.
		if (shouldBeEnabled)
		{
			for (int i = 0; i < parts_rb.Length; i++)
			{
				parts_rb[i].isKinematic = false;
				parts_rb[i].velocity = Vector2.zero;
				parts_rb[i].angularVelocity = 0;
			}
		}
		else
		{
			for (int i = 0; i < parts_rb.Length; i++)
			{
				parts_rb[i].isKinematic = true;
			}
		}
		
	}

	public void Parts_DisableRenderers(bool shouldBeEnabled)
	{
		for (int i = 0; i < parts_meshRenderer.Length; i++)
		{
			parts_meshRenderer[i].enabled = shouldBeEnabled;
		}
	}

	public void Parts_DisableColliders(bool shouldBeEnabled)
	{
		for (int i = 0; i < parts_colliders.Length; i++)
		{
			parts_colliders[i].enabled = shouldBeEnabled;
		}
	}

	public void Explode(NPC npc,Vector2 point,Vector2 direction)
	{
		// The centre is read first, while the collider is still enabled.
		Vector2 explosionCenter = collido.bounds.center;

		rb.isKinematic = true;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0f;

		collido.enabled = false;
		meshRenderer_full.enabled = false;
		km.enabled = false;

		for (int i = 0; i < parts_rb.Length; i++)
		{
			parts_rb[i].position = rb.position;
			parts_rb[i].rotation = rb.rotation;

			parts_colliders[i].enabled = true;
			parts_meshRenderer[i].enabled = true;

			parts_rb[i].isKinematic = false;
			// The horizontal sign follows the kick: a direction of (-1, 0.3) gives x in
			// [-maxForce, 0] and y in [0, maxForce]. Applying the impulse at the centre rather
			// than at each piece also makes the pieces spin.
			forceDirection.x = direction.x < 0 ? UnityEngine.Random.Range(-maxForce, 0) : UnityEngine.Random.Range(0, maxForce);
			forceDirection.y = UnityEngine.Random.Range(0, maxForce);
			parts_rb[i].AddForceAtPosition(forceDirection, explosionCenter, ForceMode2D.Impulse);
		}

		isDestroyed = true;

		if (Event_OnPotteryDestroyed != null)
		{
			Event_OnPotteryDestroyed();
		}

		if (SFX_OnDestroy)
		{
			GameManager.SoundSystem.PlayW_SFX(SFX_OnDestroy, rb.position);
		}
	}

	/// <summary>
	/// Odin shows this button only in play mode.
	/// </summary>
	[HideInEditorMode]
	[Button]
	public void ResetPottery()
	{
		rb.isKinematic = true;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0f;
		rb.rotation = 0;
		rb.position = startPosition;

		for (int i = 0; i < parts_rb.Length; i++)
		{
			// Pieces are stacked at the start position and left hidden and kinematic, ready for
			// the next Explode.
			parts_rb[i].position = startPosition;
			parts_rb[i].isKinematic = true;
			parts_rb[i].velocity = Vector2.zero;
			parts_rb[i].angularVelocity = 0f;
			parts_rb[i].rotation = 0;
			parts_meshRenderer[i].enabled = false;
			parts_colliders[i].enabled = false;
		}

		collido.enabled = true;
		meshRenderer_full.enabled = true;
		km.enabled = true;
		isDestroyed = false;
	}
}

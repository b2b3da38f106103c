/*
 * Keeps a pool of the kick modules whose triggers overlap this detector's collider, and picks
 * which one the NPC should kick. Each KickModule adds and removes itself through
 * RegisterKickModule and UnregisterKickModule from its own trigger enter and exit callbacks.
 * GetBestKick filters the pool by kickability, walking direction, reach, height and line of sight,
 * then returns the nearest module that remains.
 */
using System.Collections.Generic;
using UnityEngine;

public class KickDetector : MonoBehaviour
{
	public TwoLeggedNPC npc;

	public CircleCollider2D collido;

	public LayerMask AvoidanceLayer;

	/// <summary>
	/// Mirrors the pool size for display. It is updated on every register and on each successful
	/// unregister.
	/// </summary>
	[ReadOnly]
	public int kickModuleTotal;

	private List<KickModule> KickModulePool = new List<KickModule>(8);

	/// <summary>
	/// Reused linecast buffer, so only the first three hits of a cast are examined.
	/// </summary>
	private RaycastHit2D[] linecastKickSearch = new RaycastHit2D[3];

	public void RegisterKickModule(KickModule km)
	{
		// A module that is already registered is ignored, so each module appears at most once.
		for (int i = 0; i < KickModulePool.Count; i++)
		{
			if (KickModulePool[i].Equals(km))
			{
				return;
			}
		}
		KickModulePool.Add(km);
		kickModuleTotal = KickModulePool.Count;
	}

	public void UnregisterKickModule(KickModule km)
	{
		bool flag = false;
		for (int i = 0; i < KickModulePool.Count; i++)
		{
			if (KickModulePool[i].Equals(km))
			{
				KickModulePool.RemoveAt(i);
				flag = true;
				break;
			}
		}
		if (flag)
		{
			kickModuleTotal = KickModulePool.Count;
		}
	}

	public void ClearKickModulePool()
	{
		KickModulePool.Clear();
	}

	public KickModule GetBestKick()
	{
		float num = float.PositiveInfinity;
		KickModule result = null;
		Vector2 position = npc.bodyRb.position;
		for (int i = 0; i < KickModulePool.Count; i++)
		{
			if (!CanBeKicked(KickModulePool[i]))
			{
				continue;
			}
			Vector2 potentialKickPoint = KickModulePool[i].GetPotentialKickPoint(npc.bodyCollider);
			// While walking, this rejects points more than one unit behind the facing direction.
			// Facing right (1) with the point 0.5 behind gives Sign(0.5)=1 and passes; 2 behind
			// gives -1 and fails.
			if (npc.state_Movement == NPC.movementEnum.Walk && Mathf.Sign(potentialKickPoint.x + npc.lastAxisHorizontal - position.x) != (float)npc.lastAxisHorizontal)
			{
				continue;
			}
			float num2 = Vector2.SqrMagnitude(potentialKickPoint - position);
			// The comparison is strict, so a later candidate at exactly the same distance does not
			// replace an earlier one.
			if (num2 > num)
			{
				continue;
			}
			if (!KickModulePool[i].IgnoreRigidbodyPosition && num2 > collido.radius * collido.radius)
			{
				continue;
			}
			// While walking, the module's nearest point must sit above bodyBounds.max.y minus
			// height plus 0.1.
			if (npc.state_Movement == NPC.movementEnum.Walk && KickModulePool[i].GetDistance(npc.bodyCollider).pointA.y < npc.bodyBounds.max.y - (npc.height - 0.1f))
			{
				continue;
			}
			Vector2 to = potentialKickPoint;
			bool flag = false;
			// Checks line of sight from the body center. Any hit on the avoidance layer that is
			// neither the NPC's own body nor part of the target's rigidbody blocks this module.
			int num3 = Physics2D.LinecastNonAlloc(npc.bodyBounds.center, to, linecastKickSearch, AvoidanceLayer);
			if (num3 > 0)
			{
				for (int j = 0; j < num3; j++)
				{
					if (linecastKickSearch[j].collider != npc.bodyCollider && linecastKickSearch[j].collider.attachedRigidbody != KickModulePool[i].rb)
					{
						flag = true;
						break;
					}
				}
			}
			else
			{
				flag = false;
			}
			if (!flag)
			{
				num = num2;
				result = KickModulePool[i];
			}
		}
		return result;
	}

	private bool IsRegistered(KickModule km)
	{
		for (int i = 0; i < KickModulePool.Count; i++)
		{
			if (KickModulePool[i].Equals(km))
			{
				return true;
			}
		}
		return false;
	}

	public bool CanBeKicked(KickModule km)
	{
		if (km == null)
		{
			return false;
		}
		if (!km.enabled)
		{
			return false;
		}
		if (!km.isActiveAndEnabled)
		{
			return false;
		}
		if (km == npc.kickModule)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Skips destroyed entries before comparing rigidbodies, and returns the first kickable module
	/// on rb, or null.
	/// </summary>
	public KickModule GetFromRigidbody(Rigidbody2D rb)
	{
		for (int i = 0; i < KickModulePool.Count; i++)
		{
			if (!(bool)KickModulePool[i])
			{
				continue;
			}
			if (KickModulePool[i].rb != rb)
			{
				continue;
			}
			if (CanBeKicked(KickModulePool[i]))
			{
				return KickModulePool[i];
			}
		}
		return null;
	}
}

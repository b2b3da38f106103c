/*
 * Keeps groups of NPCs walking in a line with a leader. A lazily created singleton ticks every
 * group each frame, removes groups marked by Kill and turns itself off when none remain;
 * StartFollowing adds a group and turns it back on. Every refreshRate seconds, each group re-sorts
 * its members by x and tells each follower to follow its neighbour on the leader's side. It also
 * records which follower stands closest to the leader.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowersManager : MonoBehaviour
{
	[System.Serializable]
	public class FollowersGroup
    {
		public NPC Leader;
		public List<NPC> Followers = new List<NPC>(8);
		public float refreshRate = 0.5f;
		private float nextRefresh;
		public bool isPausing;

		public bool ShouldBeDeleted;

		private int closestFollower;

		public FollowersGroup(NPC leader, params NPC[] followers)
        {
			Leader = leader;
			for(int i = 0; i < followers.Length; i++)
            {
				if(followers[i] == leader)
                {
					continue;
                }
				Followers.Add(followers[i]);
            }

			// The leader is filtered out above and added once, because Refresh uses its place in
			// the sorted list as the turning point.
			Followers.Add(leader);
			Refresh();
        }

		public void Pause()
        {
			isPausing = true;
        }

		public void Resume()
        {
			isPausing = false;
			Refresh();
        }

		public void Update()
        {
			if(nextRefresh > Time.time)
            {
				return;
            }

			Refresh();
			nextRefresh = Time.time + refreshRate;
        }

		public void Kill()
        {
			ShouldBeDeleted = true;
        }

		public void MakeThemAllLook(NPC target)
        {
			for(int i = 0; i < Followers.Count; i++)
            {
                if (Followers[i] == Leader)
                {
					continue;
				}
					
				Followers[i].LookIntenselyAt(target);
            }
        }

		public void MakeThemAllLook(Transform target)
        {
			for(int i = 0; i < Followers.Count; i++)
            {
                if (Followers[i] == Leader)
                {
					continue;
				}
					
				Followers[i].LookIntenselyAt(target);
            }
        }

		private void Refresh()
        {
			if(isPausing)
            {
				return;
            }

			Followers.Sort(CompareNPCPos);

			int direction = -1;
			float closestDistance = float.PositiveInfinity;
			// The list is sorted by descending x, so walking from the end starts at the leftmost
			// NPC. Before the leader, direction -1 makes each NPC follow the one to its right;
			// after the leader, +1 makes each follow the one to its left. For example, A at x 5,
			// the leader at 3 and B at 1 sort to [A, L, B]: B follows L, then A follows L.
			for (int i = Followers.Count - 1; i >= 0; i--)
			{
				if (Followers[i] == Leader)
				{
					direction = -direction;
				}
				else
				{
					// Followers in a dialogue keep their current behaviour and cannot become the
					// closest follower.
					if (DialogueManager.S.IsInDialogue(Followers[i]))
					{
						continue;
					}
					float distance = Mathf.Abs(Followers[i].bodyTransform.position.x - Leader.bodyTransform.position.x);
					if (distance < closestDistance)
					{
						closestDistance = distance;
						closestFollower = i;
					}
					Followers[i].BehaviorStart_Follow(Followers[i + direction]);
				}
			}
		}

		public NPC GetClosestFollower()
        {
			Refresh();
			// Refreshes first so the stored index matches the current sort order.
			return Followers[closestFollower];
        }

		public bool isReadyToTalk()
        {
			return Followers[closestFollower].onTarget;
        }

		int CompareNPCPos(NPC a, NPC b)
        {
			// Décroissant
			return b.bodyTransform.position.x.CompareTo(a.bodyTransform.position.x);
        }
    }

	//STATIC
	private static FollowersManager _S = null;
    public static FollowersManager S
	{
		get
        {
            if (!_S)
            {
				GameObject gObj = new GameObject("FollowersManager");
				//Création de l'instance
				_S = gObj.AddComponent<FollowersManager>();
			}
			return _S;
        }
	}

	private void Update()
    {
		if(groups.Count == 0)
        {
			enabled = false;
			return;
        }

		// Walks backward so RemoveAt does not skip the next group.
		for(int i = groups.Count - 1; i >= 0; i--)
        {
			if(groups[i].ShouldBeDeleted)
            {
				groups.RemoveAt(i);
            }
            else
            {
				groups[i].Update();
			}
        }
    }

	public FollowersGroup StartFollowing(NPC leader, params NPC[] followers)
    {
		FollowersGroup group = new FollowersGroup(leader, followers);
		groups.Add(group);

		enabled = true;
        return group;
    }

    private List<FollowersGroup> groups = new List<FollowersGroup>(8);
}

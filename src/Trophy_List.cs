/*
 * Asset listing trophies with their cached states, which it reads from TrophiesManager, and with a
 * cached array of their string IDs; the first read creates the manager if it does not exist yet.
 */
using System;
using Pikuniku.Persistence;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "TrophyList", menuName = "TrophyList")]
public class Trophy_List : ScriptableObject
{
	[Serializable]
	public class TrophyItem
	{
		public Trophy asset;
		public TrophyState state;
		/// <summary>
		/// Set only by SeeTrophy; nothing here clears it.
		/// </summary>
		[HideInInspector] public bool hasChangedState = false;

		public void GetState()
		{
			state = TrophiesManager.S.GetTrophyState(asset);
		}

		public void SeeTrophy()
		{
			// Only the first sighting is passed on and saved; later calls change nothing.
			if (state != TrophyState.CollectedAndSeen)
			{
				state = TrophyState.CollectedAndSeen;
				TrophiesManager.S.OnTrophySeen(asset);
				hasChangedState = true;
			}
		}
	}

	public TrophyItem[] trophies;

	string[] _trophiesID;

    public string[] trophiesID
	{
		get
		{
			// The ID array is rebuilt only when it is missing or its length no longer matches the
			// list; a null asset would throw here.
			if (_trophiesID == null || _trophiesID.Length != trophies.Length)
			{
				_trophiesID = new string[trophies.Length];
				for(int i=0; i<_trophiesID.Length; i++)
				{
					_trophiesID[i] = trophies[i].asset.ID;
				}
			}

			return _trophiesID;
		}
	}

	public void RetrieveTrophyFromPlayerPrefs()
	{
		for (int i = 0; i < trophies.Length; i++)
		{
			trophies[i].GetState();
		}
	}
}

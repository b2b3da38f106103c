/*
 * Keeps one in-memory state per trophy and writes changes through DataManager. The singleton S
 * creates itself on first use and loads the saved states. Trophy assets come in by their
 * achievementID: collecting one marks it Collected, saves it and sends the found count to
 * AchievementManager, and seeing it sets CollectedAndSeen. The count and the all-found check treat
 * every state other than None as found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pikuniku.Persistence;
using Pikuniku.Achievements;

public class TrophiesManager : MonoBehaviour
{
	/// <summary>
	/// Pairs the string used as the DataManager key with the achievement enum value.
	/// </summary>
	[Serializable]
	public class PersistentTrophy
    {
		public TrophyState state;
		public string nameID;
		/// <summary>
		/// The constructor always overwrites this default.
		/// </summary>
		public Pikuniku.Achievements.Trophies ID = Pikuniku.Achievements.Trophies.BASKICK;

		public PersistentTrophy(string nameID, Pikuniku.Achievements.Trophies ID)
		{
			this.nameID = nameID;
			this.ID = ID;
		}

		public void RetrieveState()
		{
			state = DataManager.GetTrophyState(nameID);
		}
	}

	PersistentTrophy[] trophies;
	/// <summary>
	/// Maps each enum value to its position in trophies; the two tables must list the same trophies
	/// in the same order.
	/// </summary>
	Dictionary<Pikuniku.Achievements.Trophies, int> trophiesIndex;

	public static TrophiesManager _S = null;
    /// <summary>
    /// Lazily creates a GameObject carrying this component, keeps it across scene loads and loads
    /// every saved state before the first use. The ! test uses Unity's object check, so a destroyed
    /// instance is recreated too.
    /// </summary>
    public static TrophiesManager S
	{
		get
		{
			if (! _S)
			{
				var obj = new GameObject("TrophiesPersistence");
				_S = obj.AddComponent<TrophiesManager>();
				DontDestroyOnLoad(obj);
				_S.RefreshPersistentStates();
			}
			return _S;
		}
	}

	/// <summary>
	/// Both tables are built here, so they already exist when S calls RefreshPersistentStates just
	/// after AddComponent.
	/// </summary>
	public TrophiesManager()
	{
		trophies = new PersistentTrophy[]
        {
            new PersistentTrophy("WalkingPiku", Pikuniku.Achievements.Trophies.WALKING_PIKU),
            new PersistentTrophy("HiddenRock", Pikuniku.Achievements.Trophies.HIDDEN_ROCK),
            new PersistentTrophy("Baskick", Pikuniku.Achievements.Trophies.BASKICK),
            new PersistentTrophy("SamSlime", Pikuniku.Achievements.Trophies.SAM_SLIME),
            new PersistentTrophy("Resistance", Pikuniku.Achievements.Trophies.RESISTANCE),
            new PersistentTrophy("GiantRobot", Pikuniku.Achievements.Trophies.GIANT_ROBOT),
            new PersistentTrophy("GiantToast", Pikuniku.Achievements.Trophies.GIANT_TOAST),
            new PersistentTrophy("PikDug", Pikuniku.Achievements.Trophies.PIKDUG),
            new PersistentTrophy("PikuBeach", Pikuniku.Achievements.Trophies.BEACH),
            new PersistentTrophy("Worms", Pikuniku.Achievements.Trophies.WORMS),
            new PersistentTrophy("Ernie", Pikuniku.Achievements.Trophies.ERNIE),
            new PersistentTrophy("Robot1", Pikuniku.Achievements.Trophies.ROBOT),
            new PersistentTrophy("MrSunshine", Pikuniku.Achievements.Trophies.MR_SUNSHINE),
            new PersistentTrophy("PikuAndNiku1", Pikuniku.Achievements.Trophies.PIKU_NIKU_1),
            new PersistentTrophy("PikuAndNiku2", Pikuniku.Achievements.Trophies.PIKU_NIKU_2),
            new PersistentTrophy("PikuAndNiku3", Pikuniku.Achievements.Trophies.PIKU_NIKU_3),
            new PersistentTrophy("PikuAndNiku4", Pikuniku.Achievements.Trophies.PIKU_NIKU_4),
            new PersistentTrophy("PikuAndNiku5", Pikuniku.Achievements.Trophies.PIKU_NIKU_5)
        };

		// Add throws on a duplicate key, so each enum value may appear only once.
		var indexDict = new Dictionary<Pikuniku.Achievements.Trophies, int>();
		indexDict.Add(Pikuniku.Achievements.Trophies.WALKING_PIKU, 0);
		indexDict.Add(Pikuniku.Achievements.Trophies.HIDDEN_ROCK, 1);
		indexDict.Add(Pikuniku.Achievements.Trophies.BASKICK, 2);
		indexDict.Add(Pikuniku.Achievements.Trophies.SAM_SLIME, 3);
		indexDict.Add(Pikuniku.Achievements.Trophies.RESISTANCE, 4);
		indexDict.Add(Pikuniku.Achievements.Trophies.GIANT_ROBOT, 5);
		indexDict.Add(Pikuniku.Achievements.Trophies.GIANT_TOAST, 6);
		indexDict.Add(Pikuniku.Achievements.Trophies.PIKDUG, 7);
		indexDict.Add(Pikuniku.Achievements.Trophies.BEACH, 8);
		indexDict.Add(Pikuniku.Achievements.Trophies.WORMS, 9);
		indexDict.Add(Pikuniku.Achievements.Trophies.ERNIE, 10);
		indexDict.Add(Pikuniku.Achievements.Trophies.ROBOT, 11);
		indexDict.Add(Pikuniku.Achievements.Trophies.MR_SUNSHINE, 12);
		indexDict.Add(Pikuniku.Achievements.Trophies.PIKU_NIKU_1, 13);
		indexDict.Add(Pikuniku.Achievements.Trophies.PIKU_NIKU_2, 14);
		indexDict.Add(Pikuniku.Achievements.Trophies.PIKU_NIKU_3, 15);
		indexDict.Add(Pikuniku.Achievements.Trophies.PIKU_NIKU_4, 16);
		indexDict.Add(Pikuniku.Achievements.Trophies.PIKU_NIKU_5, 17);
		trophiesIndex = indexDict;
	}

	void RefreshPersistentStates()
	{
		for (int i=0; i<trophies.Length; i++)
		{
			trophies[i].RetrieveState();
		}
	}

	/// <summary>
	/// Clears the states in memory only; DataManager is not called.
	/// </summary>
	public void ResetAll()
	{
		for (int i = 0; i < trophies.Length; i++)
		{
			trophies[i].state = TrophyState.None;
		}
	}

	/// <summary>
	/// An achievementID missing from trophiesIndex makes the dictionary indexer throw
	/// KeyNotFoundException.
	/// </summary>
	public TrophyState GetTrophyState(Trophy trophy)
	{
		return trophies[trophiesIndex[trophy.achievementID]].state;
	}

	/// <summary>
	/// Searches by enum value. A trophy that is already collected returns at once, before the count
	/// is sent. One that matches no entry still sends the current count.
	/// </summary>
	public void CatchTrophy(Trophy trophy)
	{
		for(int i=0; i<trophies.Length; i++)
		{
			if(trophies[i].ID == trophy.achievementID)
			{
				if(trophies[i].state == TrophyState.None)
				{
					trophies[i].state = TrophyState.Collected;
					DataManager.CollectTrophy(trophies[i].nameID);
				}
				else
					return;
			}
		}

		int trophiesFoundCount = TrophiesFoundCount();

		//display on UI
		AchievementManager.S.UpdateTrophies(trophiesFoundCount);
	}

	public void OnTrophySeen(Trophy trophy)
	{
		// Sets the state whatever it was before and saves it under the entry's nameID.
		trophies[trophiesIndex[trophy.achievementID]].state = TrophyState.CollectedAndSeen;
		DataManager.SeeTrophy(trophies[trophiesIndex[trophy.achievementID]].nameID);
	}


	/// <summary>
	/// Collected and CollectedAndSeen both count: 18 entries with 5 collected and 2 of those seen
	/// give 5.
	/// </summary>
	public int TrophiesFoundCount()
	{
		int count = 0;
		for (int i = 0; i < trophies.Length; i++)
		{
			if (trophies[i].state == TrophyState.None)
				continue;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Stops at the first None; an empty table would give true.
	/// </summary>
	public bool HasFoundEveryTrophy()
	{
		bool result = true;
		for (int i = 0; i < trophies.Length; i++)
		{
			if (trophies[i].state == TrophyState.None)
			{
				result = false;
				break;
			}
		}
		return result;
	}
}

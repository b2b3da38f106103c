/*
 * The game's key-value saves: flags, counters, scores and puzzle and trophy states, all kept in
 * the current story slot (SlotManager.S.currentSlot) and written to disk when SlotManager saves
 * it. Without a slot, reads give the default and writes are dropped.
 */
using UnityEngine;

namespace Pikuniku.Persistence
{
	public class DataManager : MonoBehaviour
	{
		public static DataManager S;

		void Awake()
		{
			S = this;
		}

		public static T Get<T>(string key, T defaultValue = default(T))
		{
			SlotData slot = GameManager.CurrentSlot;
			return slot != null ? slot.Get(key, defaultValue) : defaultValue;
		}

		public static void Set<T>(string key, T value)
		{
			SlotData slot = GameManager.CurrentSlot;
			if (slot != null)
				slot.Set(key, value);
		}

		public static void Remove(string key)
		{
			SlotData slot = GameManager.CurrentSlot;
			if (slot != null)
				slot.Remove(key);
		}

		public static bool GetPuzzle(int puzzleID)
		{
			return Get("Puzzle." + puzzleID, false);
		}

		public static void SetPuzzle(int puzzleID, bool isDone)
		{
			Set("Puzzle." + puzzleID, isDone);
		}

		public static TrophyState GetTrophyState(string nameID)
		{
			return Get("Trophy." + nameID, TrophyState.None);
		}

		// A trophy already seen stays seen.
		public static void CollectTrophy(string nameID)
		{
			if (GetTrophyState(nameID) == TrophyState.None)
				Set("Trophy." + nameID, TrophyState.Collected);
		}

		public static void SeeTrophy(string nameID)
		{
			Set("Trophy." + nameID, TrophyState.CollectedAndSeen);
		}
	}
}

/*
 * Owns the save files: on Awake it loads the global slot and story slot SlotIndex from
 * Application.persistentDataPath, and Save writes them as the SavingParameters ask. It also makes
 * the persistent blocks, reloading them with their slot and saving the saveWithSlot ones whenever
 * their slot is written. SlotManager outlives scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Persistence
{
	public class SlotManager : MonoBehaviour
	{
		public static SlotManager S;

		public int SlotIndex = 0;

		[System.NonSerialized] public SlotData currentSlot;

		readonly List<PersistentBlock> blocks = new List<PersistentBlock>();

		void Awake()
		{
			S = this;
			DontDestroyOnLoad(gameObject);
			LoadSlot(SlotIndex);
		}

		// Reads the global slot and story slot index from disk, and the global blocks again.
		public void LoadSlot(int index)
		{
			SlotIndex = index;
			Slot.Global.Load();
			currentSlot = new SlotData(index);
			currentSlot.Load();
			for (int i = 0; i < blocks.Count; i++)
			{
				if (blocks[i].Slot == Slot.Global)
					blocks[i].Load();
			}
		}

		public PersistentBlock InstantiatePersistentBlock(Slot slot, string key, bool saveWithSlot)
		{
			blocks.RemoveAll(b => b.Slot == slot && b.Key == key);
			PersistentBlock block = new PersistentBlock(slot, key, saveWithSlot);
			blocks.Add(block);
			return block;
		}

		public void Save(SavingParameters parameters, bool useConsole = false)
		{
			if (parameters == null)
				return;

			if (parameters.PikuPosition && LevelSpecific.S != null && LevelSpecific.S.Piku != null)
			{
				Piku piku = LevelSpecific.S.Piku;
				currentSlot.PikuPosition = piku.bodyRb != null ? piku.bodyRb.position : (UnityEngine.Vector2)piku.transform.position;
			}
			if (parameters.LastScene)
				currentSlot.LastScene = GameManager.CurrentSceneName;
			if (parameters.MainStory && MainStory_Manager.S != null)
				MainStory_Manager.S.Save();
			if (parameters.Inventory && InventoryManager.S != null)
				InventoryManager.S.Save();
			if (parameters.Objects)
				ObjectManager.S.SaveAll();
			if (parameters.Settings)
				Slot.Global.Set(Settings.Key, Settings.S);

			bool showLogo = SavingLogo.S != null && (parameters.Global || parameters.CurrentSlot);
			if (showLogo)
				SavingLogo.S.Launch();
			if (parameters.Global)
				Write(Slot.Global);
			if (parameters.CurrentSlot)
				Write(currentSlot);
			if (showLogo)
				SavingLogo.S.Stop();

			if (useConsole)
				Debug.Log("Saved" + (parameters.Global ? " global" : "") + (parameters.CurrentSlot ? " slot " + currentSlot.Index : "") + " in " + Application.persistentDataPath);
		}

		void Write(Slot slot)
		{
			for (int i = 0; i < blocks.Count; i++)
			{
				if (blocks[i].SaveWithSlot && blocks[i].Slot == slot)
					blocks[i].Save();
			}
			slot.Write();
		}
	}
}

/*
 * A story slot: its key-value store (see DataManager) plus the story fields the game reads to
 * continue an adventure (main story segment, last scene, worn hat, Piku's position) and the date
 * of its last save. Deleting it starts the slot over, inventory included.
 */
using System;

namespace Pikuniku.Persistence
{
	public class SlotData : Slot
	{
		const string Key_MainStoryIndex = "Slot.MainStoryIndex";
		const string Key_LastScene = "Slot.LastScene";
		const string Key_CurrentHat = "Slot.CurrentHat";
		const string Key_PikuPosition = "Slot.PikuPosition";
		const string Key_DateTime = "Slot.DateTime";

		public SlotData(int index) : base(index)
		{
		}

		// -1 until the story has started.
		public int MainStoryIndex
		{
			get { return Get(Key_MainStoryIndex, -1); }
			set { Set(Key_MainStoryIndex, value); }
		}

		public string LastScene
		{
			get { return Get(Key_LastScene, string.Empty); }
			set { Set(Key_LastScene, value); }
		}

		// The worn hat's UniqueID, -1 for none.
		public int CurrentHat
		{
			get { return Get(Key_CurrentHat, -1); }
			set { Set(Key_CurrentHat, value); }
		}

		public Vector2 PikuPosition
		{
			get { return Get(Key_PikuPosition, new Vector2(0f, 0f)); }
			set { Set(Key_PikuPosition, value); }
		}

		// When the slot was last written.
		public DateTime DateTime
		{
			get { return new DateTime(Get(Key_DateTime, 0L)); }
			private set { Set(Key_DateTime, value.Ticks); }
		}

		public bool HasPikuPosition
		{
			get { return Has(Key_PikuPosition); }
		}

		public void SetSlotPikuPosition(Vector2 position)
		{
			PikuPosition = position;
		}

		public override void Write()
		{
			DateTime = DateTime.Now;
			base.Write();
		}

		public override void Delete()
		{
			base.Delete();
			if (InventoryManager.S)
			{
				InventoryManager.S.Delete();
				if (InventoryManager.S.Block != null)
					InventoryManager.S.Block.Save();
			}
		}
	}
}

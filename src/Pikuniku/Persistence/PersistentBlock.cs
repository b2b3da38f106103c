/*
 * A named group of objects whose [Persistent] fields are saved together in one slot, each object
 * under the block's key plus its type name. Made by SlotManager.InstantiatePersistentBlock; a block
 * made with saveWithSlot is saved whenever SlotManager writes its slot.
 */
using System.Collections.Generic;

namespace Pikuniku.Persistence
{
	public class PersistentBlock
	{
		public readonly Slot Slot;
		public readonly string Key;
		public readonly bool SaveWithSlot;

		readonly List<object> objects = new List<object>();

		public PersistentBlock(Slot slot, string key, bool saveWithSlot)
		{
			Slot = slot;
			Key = key;
			SaveWithSlot = saveWithSlot;
		}

		public void Register(object target)
		{
			if (!objects.Contains(target))
				objects.Add(target);
		}

		public void Save()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				if (IsAlive(objects[i]))
					PersistentAttributes.SaveFields(objects[i], Slot, ObjectKey(objects[i]));
			}
		}

		public void Load()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				if (IsAlive(objects[i]))
					PersistentAttributes.LoadFields(objects[i], Slot, ObjectKey(objects[i]));
			}
		}

		string ObjectKey(object target)
		{
			return Key + "." + target.GetType().Name;
		}

		// A destroyed engine object is left alone.
		static bool IsAlive(object target)
		{
			UnityEngine.Object engineObject = target as UnityEngine.Object;
			return engineObject is null || engineObject != null;
		}
	}
}

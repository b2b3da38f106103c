/*
 * Persistence of an ObjectCatch: besides its [Persistent] fields it keeps whether the object was
 * picked up, and an object already picked up is switched off again when it registers.
 */
namespace Pikuniku.Persistence
{
	public class PersistentObjectCatch : PersistentAttributes
	{
		public override void Save(UnityEngine.Component target, Slot slot, string key)
		{
			base.Save(target, slot, key);
			slot.Set(key + ".Collected", ((ObjectCatch)target).Collected);
		}

		public override void Load(UnityEngine.Component target, Slot slot, string key)
		{
			base.Load(target, slot, key);
			ObjectCatch objectCatch = (ObjectCatch)target;
			objectCatch.Collected = slot.Get(key + ".Collected", objectCatch.Collected);
			if (objectCatch.Collected)
				objectCatch.gameObject.SetActive(false);
		}
	}
}

/*
 * Persistence of an object that may be gone for good: besides its [Persistent] fields it keeps
 * whether its GameObject is still active, and an object saved as gone is switched off again when
 * it registers.
 */
namespace Pikuniku.Persistence
{
	public class PersistentExistence : PersistentAttributes
	{
		public override void Save(UnityEngine.Component target, Slot slot, string key)
		{
			base.Save(target, slot, key);
			slot.Set(key + ".Exists", target.gameObject.activeSelf);
		}

		public override void Load(UnityEngine.Component target, Slot slot, string key)
		{
			base.Load(target, slot, key);
			if (!slot.Get(key + ".Exists", true))
				target.gameObject.SetActive(false);
		}
	}
}

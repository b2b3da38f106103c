/*
 * Base of the scene objects whose state outlives the scene. TAttr says what is kept (see
 * PersistentAttributes); the object hands itself to ObjectManager.Register, which restores the
 * saved state and keeps the slot up to date, or to a PersistentBlock.
 */
using UnityEngine;

namespace Pikuniku.Persistence
{
	public abstract class PersistentMonoBehaviour<TSelf, TAttr> : MonoBehaviour
		where TSelf : PersistentMonoBehaviour<TSelf, TAttr>
		where TAttr : PersistentAttributes, new()
	{
		public static readonly TAttr Attributes = new TAttr();
	}
}

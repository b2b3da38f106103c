/*
 * Keeps the persistent scene objects (coins, catchable objects, objects that may be gone) in step
 * with the current slot. Register restores an object's saved state as it wakes; after that its
 * state is copied into the slot every frame (and on SaveAll), so a save written later, even from
 * another scene, holds it. ObjectManager.S makes itself on first use and outlives scene loads.
 * Keys are the scene name plus the object's path in the hierarchy.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Pikuniku.Persistence
{
	public class ObjectManager : MonoBehaviour
	{
		class Entry
		{
			public Component target;
			public PersistentAttributes attributes;
			public string key;
		}

		static ObjectManager _S;

		public static ObjectManager S
		{
			get
			{
				if (!_S)
				{
					GameObject obj = new GameObject("ObjectManager");
					_S = obj.AddComponent<ObjectManager>();
					DontDestroyOnLoad(obj);
				}
				return _S;
			}
		}

		readonly List<Entry> entries = new List<Entry>();

		void Awake()
		{
			_S = this;
		}

		public void Register<TSelf, TAttr>(PersistentMonoBehaviour<TSelf, TAttr> target)
			where TSelf : PersistentMonoBehaviour<TSelf, TAttr>
			where TAttr : PersistentAttributes, new()
		{
			Entry entry = new Entry
			{
				target = target,
				attributes = PersistentMonoBehaviour<TSelf, TAttr>.Attributes,
				key = KeyOf(target)
			};
			entries.Add(entry);

			SlotData slot = GameManager.CurrentSlot;
			if (slot != null)
				entry.attributes.Load(target, slot, entry.key);
		}

		// Copies the state of every registered object still alive into the current slot.
		public void SaveAll()
		{
			entries.RemoveAll(e => e.target == null);
			SlotData slot = GameManager.CurrentSlot;
			if (slot == null)
				return;
			for (int i = 0; i < entries.Count; i++)
				entries[i].attributes.Save(entries[i].target, slot, entries[i].key);
		}

		void LateUpdate()
		{
			SaveAll();
		}

		static string KeyOf(Component target)
		{
			StringBuilder path = new StringBuilder(target.name);
			for (Transform parent = target.transform.parent; parent != null; parent = parent.parent)
				path.Insert(0, parent.name + "/");
			return "Object." + target.gameObject.scene.name + "/" + path;
		}
	}
}

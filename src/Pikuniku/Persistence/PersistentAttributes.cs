/*
 * What a persistent object keeps in a slot and how it gets it back: by default its [Persistent]
 * fields, each stored under the object's key plus the field name. Subclasses add more of the
 * object's state (PersistentExistence, PersistentObjectCatch).
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pikuniku.Persistence
{
	public class PersistentAttributes
	{
		static readonly Dictionary<Type, List<FieldInfo>> fieldsCache = new Dictionary<Type, List<FieldInfo>>();

		public virtual void Save(UnityEngine.Component target, Slot slot, string key)
		{
			SaveFields(target, slot, key);
		}

		public virtual void Load(UnityEngine.Component target, Slot slot, string key)
		{
			LoadFields(target, slot, key);
		}

		public static void SaveFields(object target, Slot slot, string key)
		{
			foreach (FieldInfo field in PersistentFields(target.GetType()))
				slot.Set(key + "." + field.Name, field.GetValue(target));
		}

		// Fields with nothing saved keep their value.
		public static void LoadFields(object target, Slot slot, string key)
		{
			foreach (FieldInfo field in PersistentFields(target.GetType()))
			{
				string fieldKey = key + "." + field.Name;
				if (slot.Has(fieldKey))
					field.SetValue(target, slot.Get(fieldKey, field.FieldType, null));
			}
		}

		static List<FieldInfo> PersistentFields(Type type)
		{
			return SaveSerializer.Fields(type, fieldsCache, field => field.IsDefined(typeof(PersistentAttribute), true));
		}
	}
}

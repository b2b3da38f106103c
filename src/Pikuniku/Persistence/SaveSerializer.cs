/*
 * Turns saved values into JSON nodes and back: numbers, bools, strings, enums, arrays and lists,
 * and plain classes or structs by their instance fields (fields marked NonSerialized and engine
 * object references are left out). The slots keep every value as such a node, so a stored value is
 * a snapshot that later changes to the live object don't touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace Pikuniku.Persistence
{
	public static class SaveSerializer
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, List<FieldInfo>> fieldsCache = new Dictionary<Type, List<FieldInfo>>();

		public static JsonNode ToNode(object value)
		{
			if (value == null || value is UnityEngine.Object)
				return null;

			Type type = value.GetType();
			if (type.IsEnum)
				return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));

			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return JsonValue.Create((bool)value);
				case TypeCode.String: return JsonValue.Create((string)value);
				case TypeCode.Char: return JsonValue.Create(value.ToString());
				case TypeCode.Single: return JsonValue.Create((float)value);
				case TypeCode.Double: return JsonValue.Create((double)value);
				case TypeCode.Decimal: return JsonValue.Create((decimal)value);
				case TypeCode.UInt64: return JsonValue.Create((ulong)value);
			}
			if (IsInteger(type))
				return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));

			IList list = value as IList;
			if (list != null)
			{
				JsonArray array = new JsonArray();
				for (int i = 0; i < list.Count; i++)
					array.Add(ToNode(list[i]));
				return array;
			}

			JsonObject obj = new JsonObject();
			foreach (FieldInfo field in Fields(type))
				obj[field.Name] = ToNode(field.GetValue(value));
			return obj;
		}

		public static object FromNode(JsonNode node, Type type)
		{
			if (node == null || typeof(UnityEngine.Object).IsAssignableFrom(type))
				return type.IsValueType ? Activator.CreateInstance(type) : null;

			if (type.IsEnum)
				return Enum.ToObject(type, long.Parse(node.ToJsonString(), CultureInfo.InvariantCulture));

			if (IsInteger(type) || Type.GetTypeCode(type) == TypeCode.Decimal)
				return Convert.ChangeType(decimal.Parse(node.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);

			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return node.GetValue<bool>();
				case TypeCode.String: return node.GetValue<string>();
				case TypeCode.Char:
					string s = node.GetValue<string>();
					return s.Length > 0 ? s[0] : '\0';
				case TypeCode.Single:
				case TypeCode.Double:
					return Convert.ChangeType(double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
			}

			if (type.IsArray)
			{
				JsonArray array = (JsonArray)node;
				Type elementType = type.GetElementType();
				Array result = Array.CreateInstance(elementType, array.Count);
				for (int i = 0; i < array.Count; i++)
					result.SetValue(FromNode(array[i], elementType), i);
				return result;
			}

			if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
			{
				JsonArray array = (JsonArray)node;
				Type elementType = type.GetGenericArguments()[0];
				IList result = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < array.Count; i++)
					result.Add(FromNode(array[i], elementType));
				return result;
			}

			object instance = type.IsValueType || type.GetConstructor(InstanceFields, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
			JsonObject obj = (JsonObject)node;
			foreach (FieldInfo field in Fields(type))
			{
				JsonNode fieldNode;
				if (obj.TryGetPropertyValue(field.Name, out fieldNode))
					field.SetValue(instance, FromNode(fieldNode, field.FieldType));
			}
			return instance;
		}

		// SByte, Byte, Int16, UInt16, Int32, UInt32, Int64 and UInt64 follow each other in TypeCode.
		static bool IsInteger(Type type)
		{
			TypeCode code = Type.GetTypeCode(type);
			return code >= TypeCode.SByte && code <= TypeCode.UInt64;
		}

		// Instance fields of the type and its bases, without the NonSerialized ones.
		static List<FieldInfo> Fields(Type type)
		{
			return Fields(type, fieldsCache, field => !field.IsNotSerialized);
		}

		// Instance fields of the type and its bases that keep accepts, found once per type and kept in cache.
		internal static List<FieldInfo> Fields(Type type, Dictionary<Type, List<FieldInfo>> cache, Predicate<FieldInfo> keep)
		{
			List<FieldInfo> fields;
			if (cache.TryGetValue(type, out fields))
				return fields;

			fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(InstanceFields))
				{
					if (keep(field))
						fields.Add(field);
				}
			}
			cache[type] = fields;
			return fields;
		}
	}
}

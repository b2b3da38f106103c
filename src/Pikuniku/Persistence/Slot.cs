/*
 * One save file under Application.persistentDataPath and the key-value store it holds: the global
 * slot (Slot.Global, global.json: settings and game-wide blocks) or a story slot (slotN.json, see
 * SlotData). Values live in memory as snapshots until Write puts them on disk; Load replaces them
 * with what the file holds, or with nothing when there is no file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Pikuniku.Persistence
{
	public class Slot
	{
		public const int GlobalIndex = -1;

		static Slot global;

		public static Slot Global
		{
			get
			{
				if (global == null)
				{
					global = new Slot(GlobalIndex);
					global.Load();
				}
				return global;
			}
		}

		public readonly int Index;

		readonly Dictionary<string, JsonNode> data = new Dictionary<string, JsonNode>();

		// The settings read from this slot, kept live until the next Load (see Settings.S).
		internal Settings settings;

		public Slot(int index)
		{
			Index = index;
		}

		public string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, Index == GlobalIndex ? "global.json" : "slot" + Index + ".json"); }
		}

		public bool ExistsOnDisk
		{
			get { return File.Exists(FilePath); }
		}

		// The story slots that have a file on disk, by index.
		public static List<Slot> GetAvailableSlots()
		{
			List<Slot> slots = new List<Slot>();
			foreach (string file in Directory.GetFiles(Application.persistentDataPath, "slot*.json"))
			{
				int index;
				string name = Path.GetFileNameWithoutExtension(file);
				if (!int.TryParse(name.Substring(4), out index) || index < 0)
					continue;
				SlotData slot = new SlotData(index);
				slot.Load();
				slots.Add(slot);
			}
			slots.Sort((a, b) => a.Index.CompareTo(b.Index));
			return slots;
		}

		public bool Has(string key)
		{
			return data.ContainsKey(key);
		}

		public T Get<T>(string key, T defaultValue = default(T))
		{
			return (T)Get(key, typeof(T), defaultValue);
		}

		public object Get(string key, Type type, object defaultValue)
		{
			JsonNode node;
			if (!data.TryGetValue(key, out node))
				return defaultValue;
			return SaveSerializer.FromNode(node, type);
		}

		public void Set(string key, object value)
		{
			data[key] = SaveSerializer.ToNode(value);
		}

		public void Remove(string key)
		{
			data.Remove(key);
		}

		public void Clear()
		{
			data.Clear();
			settings = null;
		}

		public virtual void Load()
		{
			Clear();
			if (!ExistsOnDisk)
				return;

			JsonObject root = JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject;
			if (root == null)
				return;
			foreach (KeyValuePair<string, JsonNode> pair in root)
				data[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
		}

		public virtual void Write()
		{
			JsonObject root = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> pair in data)
				root[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();

			string path = FilePath;
			string temp = path + ".tmp";
			File.WriteAllText(temp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
			File.Move(temp, path, true);
		}

		// Forgets the values and removes the file.
		public virtual void Delete()
		{
			Clear();
			if (ExistsOnDisk)
				File.Delete(FilePath);
		}
	}
}

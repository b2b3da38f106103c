/*
 * A running side quest: its tasks by ID, built from its QuestObject. Its state is not held here
 * but in the current slot through DataManager (keys "Quest.<ID>..."), so every Quest made from the
 * same QuestObject sees the same state, and that state is saved and reloaded with the slot.
 */
using System.Collections.Generic;
using Pikuniku.Persistence;
using UnityEngine;

namespace Pikuniku.Quest
{
	[System.Serializable]
	public class Quest
	{
		[SerializeField] QuestObject questObject;

		[System.NonSerialized] readonly List<Task> tasks = new List<Task>();

		public Quest(QuestObject questObject)
		{
			this.questObject = questObject;
			for (int i = 0; i < questObject.Tasks.Count; i++)
			{
				tasks.Add(new Task(this, questObject.Tasks[i]));
			}
		}

		public QuestObject QuestObject
		{
			get { return questObject; }
		}

		public string ID
		{
			get { return questObject.QuestID; }
		}

		public List<Task> Tasks
		{
			get { return tasks; }
		}

		internal string Key
		{
			get { return "Quest." + ID; }
		}

		// Null, with an error, for an ID the quest doesn't have.
		public Task this[string taskID]
		{
			get
			{
				for (int i = 0; i < tasks.Count; i++)
				{
					if (tasks[i].ID == taskID)
						return tasks[i];
				}
				Debug.LogError("Quest " + ID + " has no task " + taskID);
				return null;
			}
		}

		// The last task launched with a marker (or the first launched at all), else the first task.
		public Task LastStartedTask
		{
			get
			{
				string taskID = DataManager.Get<string>(Key + ".LastTask", null);
				for (int i = 0; i < tasks.Count; i++)
				{
					if (tasks[i].ID == taskID)
						return tasks[i];
				}
				return tasks.Count > 0 ? tasks[0] : null;
			}
		}

		internal void SetLastStartedTask(Task task, bool onlyIfNone)
		{
			if (onlyIfNone && !string.IsNullOrEmpty(DataManager.Get<string>(Key + ".LastTask", null)))
				return;
			DataManager.Set(Key + ".LastTask", task.ID);
		}

		public bool IsStarted()
		{
			return DataManager.Get(Key + ".Started", false);
		}

		public bool IsComplete()
		{
			return DataManager.Get(Key + ".Complete", false);
		}

		public string GetLocalizationID()
		{
			return questObject.LocalizationID;
		}
	}
}

/*
 * One step of a Quest. Launch marks it started (and may make it the quest's flagged objective and
 * show a notification), Complete marks it done; both states are kept in the current slot through
 * DataManager under "Quest.<quest ID>.<task ID>".
 */
using Pikuniku.Persistence;

namespace Pikuniku.Quest
{
	public class Task
	{
		readonly Quest quest;
		readonly QuestObject.TaskDefinition definition;

		public Task(Quest quest, QuestObject.TaskDefinition definition)
		{
			this.quest = quest;
			this.definition = definition;
		}

		public Quest Quest
		{
			get { return quest; }
		}

		public string ID
		{
			get { return definition.ID; }
		}

		string Key
		{
			get { return quest.Key + "." + definition.ID; }
		}

		public bool Launched
		{
			get { return DataManager.Get(Key + ".Launched", false); }
		}

		public bool hasTargetScene
		{
			get { return definition.TargetScene != null && !string.IsNullOrEmpty(definition.TargetScene.SceneName); }
		}

		public string TargetScene
		{
			get { return hasTargetScene ? definition.TargetScene.SceneName : null; }
		}

		// addMarker makes it the task the objectives map flags (LastStartedTask); showUI notifies it.
		public void Launch(bool addMarker = true, bool showUI = true)
		{
			DataManager.Set(Key + ".Launched", true);
			quest.SetLastStartedTask(this, !addMarker);
			if (showUI && NotificationsManager.S != null)
				NotificationsManager.S.AddNotification(quest.GetLocalizationID(), GetLocalizationID(), quest.QuestObject.DS);
		}

		public void Complete()
		{
			DataManager.Set(Key + ".Launched", true);
			DataManager.Set(Key + ".Complete", true);
		}

		public bool IsComplete()
		{
			return DataManager.Get(Key + ".Complete", false);
		}

		public string GetLocalizationID()
		{
			return definition.LocalizationID;
		}
	}
}

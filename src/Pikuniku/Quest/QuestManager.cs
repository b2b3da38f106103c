/*
 * The side quests of the current slot. S[questObject] gives the running Quest once it has been
 * started (null before); StartQuest and MarkQuestAsComplete write that state to the slot through
 * DataManager, with the IDs of the quests in progress in start order ("Quests.InProgress"), so it
 * is saved and reloaded with the slot. Quests lists every QuestObject of the game, so that the
 * quests in progress can be listed after a slot is loaded; a QuestObject met through S[] or
 * StartQuest joins it.
 */
using System.Collections.Generic;
using Pikuniku.Persistence;
using UnityEngine;

namespace Pikuniku.Quest
{
	public class QuestManager : MonoBehaviour
	{
		public static QuestManager S;

		const string Key_InProgress = "Quests.InProgress";
		const string QuestCompletedTitle = "SideQuestCompleted";

		public List<QuestObject> Quests = new List<QuestObject>();

		readonly Dictionary<QuestObject, Quest> running = new Dictionary<QuestObject, Quest>();

		void Awake()
		{
			S = this;
		}

		public Quest this[QuestObject questObject]
		{
			get
			{
				if (questObject == null)
					return null;
				Register(questObject);
				Quest quest;
				if (!running.TryGetValue(questObject, out quest))
				{
					quest = questObject.InstantiateQuest();
					running[questObject] = quest;
				}
				return quest.IsStarted() ? quest : null;
			}
		}

		// Started and not complete, in the order they were started.
		public List<Quest> InProgress
		{
			get
			{
				List<Quest> quests = new List<Quest>();
				List<string> ids = DataManager.Get<List<string>>(Key_InProgress, null);
				if (ids == null)
					return quests;
				for (int i = 0; i < ids.Count; i++)
				{
					QuestObject questObject = Find(ids[i]);
					if (questObject == null)
						continue;
					Quest quest = this[questObject];
					if (quest != null && !quest.IsComplete())
						quests.Add(quest);
				}
				return quests;
			}
		}

		public void StartQuest(Quest quest)
		{
			Register(quest.QuestObject);
			running[quest.QuestObject] = quest;
			DataManager.Set(quest.Key + ".Started", true);
			if (quest.IsComplete())
				return;
			List<string> ids = DataManager.Get<List<string>>(Key_InProgress, null) ?? new List<string>();
			if (!ids.Contains(quest.ID))
			{
				ids.Add(quest.ID);
				DataManager.Set(Key_InProgress, ids);
			}
		}

		public void MarkQuestAsComplete(Quest quest, bool showUI = true)
		{
			if (!quest.IsStarted())
				StartQuest(quest);
			DataManager.Set(quest.Key + ".Complete", true);
			List<string> ids = DataManager.Get<List<string>>(Key_InProgress, null);
			if (ids != null && ids.Remove(quest.ID))
				DataManager.Set(Key_InProgress, ids);
			if (showUI && NotificationsManager.S != null)
				NotificationsManager.S.AddNotification(QuestCompletedTitle, quest.GetLocalizationID(), quest.QuestObject.DS);
		}

		public bool IsQuestComplete(Quest quest)
		{
			return quest != null && quest.IsComplete();
		}

		void Register(QuestObject questObject)
		{
			if (!Quests.Contains(questObject))
				Quests.Add(questObject);
		}

		QuestObject Find(string questID)
		{
			for (int i = 0; i < Quests.Count; i++)
			{
				if (Quests[i] != null && Quests[i].QuestID == questID)
					return Quests[i];
			}
			return null;
		}
	}
}

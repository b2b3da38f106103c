/*
 * A side quest's definition, kept as an asset: its ID (the key of its saved state), its
 * localization IDs in the dialogue sheet DS and its tasks, each with an ID, a localization ID and
 * an optional target scene for the map's flag. InstantiateQuest makes the runtime Quest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Quest
{
	[CreateAssetMenu(fileName = "Quest_", menuName = "Pikuniku/Quest")]
	public class QuestObject : ScriptableObject
	{
		[System.Serializable]
		public class TaskDefinition
		{
			public string ID;
			public string LocalizationID;
			public SceneSO TargetScene;
		}

		// Empty means the asset's name.
		public string ID;
		public string LocalizationID;
		public staticDialSO DS;
		public List<TaskDefinition> Tasks = new List<TaskDefinition>();

		public string QuestID
		{
			get { return string.IsNullOrEmpty(ID) ? name : ID; }
		}

		public Quest InstantiateQuest()
		{
			return new Quest(this);
		}
	}
}

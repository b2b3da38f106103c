/*
 * Drives a slime's juice and face animations from its dialogue module, and passes dialogue
 * requests to the shared DialogueManager with that module as the speaker. Start subscribes to the
 * module's speech-start, speech-end and act events, so dm must be assigned before Start runs. The
 * setters and canTalk instead skip or log when it is missing.
 */
using UnityEngine;

public class MountainVillage_Slime : MonoBehaviour {
	[Header("Settings")]
	public AutoJuicer autoJuicer;
	public NewFace newFace;
	public dialogueModule dm;

	void Start() {
		dm.Event_SpeechStart += OnDialogueStart;
		dm.Event_SpeechEnd += OnDialogueEnd;
		dm.Event_Act += Act;
	}

	void OnDialogueStart() {
		autoJuicer.Launch_Wiggle();
		newFace.mouth.Babble();
	}

	void OnDialogueEnd() { newFace.mouth.Close(false); }

	public void Act(expressionEnum expression) {
		autoJuicer.Launch_Wiggle();
		newFace.Act(expression, false);
	}

	#region Dialogue Control Shortcut Methods
	public void StartDialogue(dialogueSegment segment, NPC listener, DialMove WhoShouldMove = DialMove.Talker) {
		if (!dm) { throw new System.Exception(name + " has no dialogueModule!"); }
		DialogueManager.S.LaunchDialogue (segment, dm, listener, WhoShouldMove);
	}
	/// <summary>
	/// Launches the segment, then yields one frame at a time until DialogueManager.S.isPlaying
	/// reads false, so a caller yielding on it resumes once the dialogue has ended.
	/// </summary>
	public System.Collections.IEnumerator _WaitForDialogue(dialogueSegment segment, NPC listener, DialMove WhoShouldMove = DialMove.Talker) {
		DialogueManager.S.LaunchDialogue (segment, dm, listener, WhoShouldMove);
		while (DialogueManager.S.isPlaying) { yield return null; }
	}
	public System.Collections.IEnumerator _WaitForDialogue(	string segment, dialogueType dialType, NPC listener, DialMove WhoShouldMove = DialMove.Talker) {
		DialogueManager.S.LaunchDialogue (segment, dialType, dm, listener, WhoShouldMove);
		while (DialogueManager.S.isPlaying) { yield return null; }
	}

	public void SetDialogues(string segmentID, dialogueType dialType) {
		if (!dm) { return; }
		dm.SetDialogues(segmentID, dialType);
	}

	public void SetDialogues(params dialogueSegment[] dialogList) {
		if (dm) { dm.SetDialogues (dialogList);}
	}
	/// <summary>
	/// Mirrors dm.isEnabled. With no module the getter logs and reports false, and the setter only
	/// logs.
	/// </summary>
	public bool canTalk { get { if (dm != null) {return dm.isEnabled;} else { Debug.Log("Can't retrieve canTalk for " + gameObject.name + " because there is no Dialogue Module!"); return false;}}	set { if (dm != null) {dm.isEnabled = value;} else { Debug.Log("Can't set dialogues for " + gameObject.name + " because there is no Dialogue Module!"); } } }

	#endregion
}

using Pikuniku;
using UnityEngine;

/// <summary>
/// On its first activation a skull surprises the visitor, wakes the worm and starts the first
/// dialogue. Later talks use the second dialogue.
/// </summary>
public class Mine_Skull : MonoBehaviour
{
	public ActionModule am;
	public Worm worm;
	private static readonly dialogueSegment dial_skull = new dialogueSegment("skull1", dialogueType.SceneSpecific);
	private static readonly dialogueSegment dial_skull2 = new dialogueSegment("skull2", dialogueType.SceneSpecific);

	public void Start()
	{
		am.Event_Activation += OnActivation;
	}

	private void OnActivation(NPC arg1,int arg2)
	{
		// Disabling the module first makes this handler run only once.
		am.Disable();
		arg1.Act(expressionEnum.surprised, .2f,true);
		arg1.Jump(1,false);
		worm.GetUp();
		worm.StartDialogue(dial_skull, arg1);
		worm.SetDialogues(new dialogueSegment[] { dial_skull2 });
		worm.canTalk = true;
	}
}

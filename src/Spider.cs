/*
 * Starts and stops the expression module's talking as speech begins and ends.
 */
using Sirenix.OdinInspector;

public class Spider : NPC
{
	public override void OnSpeechStart()
	{
		// With no expression module set, speech events do nothing.
		if (expressionModule == null)
		{
			return;
		}
		expressionModule.StartTalking();
	}

	public override void OnSpeechEnd()
	{
		if (expressionModule == null)
		{
			return;
		}
		expressionModule.StopTalking();
	}
}

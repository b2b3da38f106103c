/*
 * Makes both speaker transforms pulse: Punch jumps them to MaxScale, and Update scales them back
 * to one over the given duration and then disables itself.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Forest_BigSpeaker : MonoBehaviour
{

	public Transform topSpeaker;
	public Transform bottomSpeaker;

	public Vector3 MaxScale;

	private float Duration;
	private float CurrentTime;
	private Vector3 CurrentScale = Vector3.one;

	public void Punch(float duration)
	{
		CurrentTime = 0;
		Duration = duration;
		CurrentScale = MaxScale;

		topSpeaker.localScale = bottomSpeaker.localScale = CurrentScale;
		enabled = true;
	}

	private void Update()
	{
		// With a duration of 0, the first Update snaps the speakers straight back to one.
		if(CurrentTime >= Duration)
		{
			CurrentScale = Vector3.one;
			enabled = false;
		}
		else
		{
			// With duration 0.25, at 0.125 seconds the scale is halfway between MaxScale and one.
			CurrentScale = Vector3.Lerp(MaxScale, Vector3.one, CurrentTime/Duration);
			CurrentTime += Time.deltaTime;
		}

		topSpeaker.localScale = bottomSpeaker.localScale = CurrentScale;
	}

	[ButtonAttribute(ButtonSizes.Medium), DisableInEditorMode]
	public void DebugPunch()
	{
		Punch(0.25f);
	}
}

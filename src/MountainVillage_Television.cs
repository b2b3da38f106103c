/*
 * Plays a slideshow on a TV when its action is used: the NPC walks to whichever side of the set it
 * stands on, then each frame's material is shown and its dialogue played in turn before the screen
 * goes black and control returns to the player.
 */
using UnityEngine;
using System.Collections;

public class MountainVillage_Television : MonoBehaviour
{
	[System.Serializable]
	public class TelevisionFrame
	{
		public Material frameMat;

		public dialogueSegment dialSegment;
	}

	public ActionModule am;

	public dialogueModule dm;

	public CamBounds camBounds;

	[Space]
	public Material BlackMat;

	public MeshRenderer meshRenderer;

	[Space]
	public TelevisionFrame[] frames;

	[Space]
	public Transform posLeft;

	public Transform posRight;

	public void Start()
	{
		am.Event_Activation += new System.Action<NPC, int>(Play);
	}

	public void Play(NPC npc, int param)
	{
		StartCoroutine(_Play(npc));
	}

	public IEnumerator _Play(NPC npc)
	{
		// The action stays off for the whole show so it cannot start again midway, and is turned
		// back on at the end.
		am.enabled = false;
		npc.LookIntenselyAt(am.SelfTransform);
		camBounds.ForceRegister();
		if (npc.bodyTransform.position.x < am.GetCollider().bounds.center.x)
		{
			npc.WalkTo(posLeft, direction.right);
		}
		else
		{
			npc.WalkTo(posRight, direction.left);
		}
		while (!npc.onTarget)
		{
			yield return null;
		}
		for (int i = 0; i < frames.Length; i++)
		{
			meshRenderer.sharedMaterial = frames[i].frameMat;
			yield return Yields.WaitForASemiSec;
			DialogueManager.S.LaunchDialogue(frames[i].dialSegment, dm, npc);
			while (DialogueManager.S.isPlaying)
			{
				yield return null;
			}
		}
		meshRenderer.sharedMaterial = BlackMat;
		camBounds.ForceUnregister();
		npc.LookStopIntense(am.SelfTransform);
		npc.PlayerInput();
		am.enabled = true;
	}
}

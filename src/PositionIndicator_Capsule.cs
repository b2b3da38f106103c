/*
 * Shows an edge-of-screen marker pointing toward a tracked transform, using either a given sprite
 * or an NPC's body colour with eyes. _Follow moves the marker each frame while it is active, then
 * keeps updating until it has shrunk before zeroing its scale. The marker shrinks whenever the
 * target is within the view plus a 5% margin, or Piku is in a house; otherwise it grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PositionIndicator_Capsule : MonoBehaviour
{
	public RectTransform selfRectTran;
	public RectTransform arrow;
	public Image head;

	public Transform tracktarget;
	public RectTransform canvas;
	public bool active;

	/// <summary>
	/// Set by Launch and cleared by _Follow once the marker is fully hidden.
	/// </summary>
	bool onScreen;
	public GameObject[] eyes;

	void SetColor(Color color)
	{
		head.color = color;
	}
	private Vector2 tpos;
	private float rotationZ;
	private Vector2 direction;

	public void Launch(Transform transformToTrack, Sprite image)
	{
		tracktarget = transformToTrack;
		active = true;
		SetColor(Color.white);
		head.sprite = image;
		for (int i = 0; i < eyes.Length; i++)
		{
			eyes[i].SetActive(false);
		}
		if(!onScreen)
        {
			onScreen = true;
        }
	}

	public void Launch(NPC npcToTrack)
	{
		tracktarget = npcToTrack.bodyTransform;
		active = true;
		head.sprite = null;
		SetColor(npcToTrack.bodyRenderer.sharedMaterial.color);
		for (int i = 0; i < eyes.Length; i++)
		{
			eyes[i].SetActive(true);
		}
		if (!onScreen)
		{
			onScreen = true;
		}
	}

	/// <summary>
	/// Only clears the flag; _Follow handles shrinking and the final reset.
	/// </summary>
	public void Stop()
	{
		active = false;
	}

	void Shrink()
	{
		selfRectTran.localScale = Vector3.Lerp(selfRectTran.localScale, Vector3.zero, Time.deltaTime * 20.0f);
	}
	void Grow()
	{
		selfRectTran.localScale = Vector3.Lerp(selfRectTran.localScale, Vector3.one, Time.deltaTime * 20.0f);
	}

	void MoveToPosition(bool instant = false)
	{
		tpos = (Vector2)LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(tracktarget.position);
		// Example: viewport x 1.03 still counts as on screen and shrinks the marker; 1.06 grows
		// it.
		if (!active || ((tpos.x > -0.05f && tpos.x < 1.05f &&
						tpos.y > -0.05f && tpos.y < 1.05f) ||
						LevelSpecific.S.IsPikuInHouse()))
			Shrink();
		else
			Grow();

		tpos.x = ((tpos.x - 0.5f) * canvas.sizeDelta.x);
		tpos.y = ((tpos.y - 0.5f) * canvas.sizeDelta.y);
		// Direction is taken before the clamp, so the arrow points at the real target rather than
		// the clamped spot.
		direction = ((Vector2)selfRectTran.localPosition - tpos).normalized;
		tpos = Pikuniku.Pikunometry.Pikunometry.EllipseClamp(canvas.rect, tpos, 100.0f);

		if (instant)
		{
			selfRectTran.localPosition = tpos;
		}
		else
		{
			selfRectTran.localPosition = Vector2.Lerp(selfRectTran.localPosition, tpos, Time.deltaTime * 15.0f);
		}

		rotationZ = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		arrow.localEulerAngles = Vector3.forward * (rotationZ + 90.0f);
	}

	/// <summary>
	/// If the marker is relaunched mid-shrink, the loop exits and the final reset is skipped.
	/// </summary>
	IEnumerator _Follow()
    {
		MoveToPosition(true);
		while(active)
        {
			MoveToPosition();
			yield return null;
        }
        while (!active && selfRectTran.localScale.x > 0.05f)
        {
			MoveToPosition();
			yield return null;
        }
		if(!active)
        {
			selfRectTran.localScale = Vector3.zero;
			onScreen = false;
        }
    }
}

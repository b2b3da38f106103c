/*
 * Scales an alarm mesh between zero and full size over 0.3 seconds, either instantly or animated.
 * Show and Hide only set the target and enable the component; Update then moves currentTime toward
 * 0 or duration and sets the scale from the eased fraction. OnDone disables the component once the
 * target is reached, and hides the renderer only after a hide.
 */
using UnityEngine;

public class MayorRobot_Alarm : MonoBehaviour
{
	private static Vector3 scale_hide = Vector3.zero;
	private static Vector3 scale_show = Vector3.one;

	public Transform selfTransform;
	public MeshRenderer meshRenderer;

	private float currentTime;
	public bool shouldBeUp;
	private float duration = 0.3f;

	public void Show(bool instant = false)
	{
		// The instant path sets the end state directly and leaves the component disabled, so no
		// per-frame animation runs.
		if (instant)
		{
			meshRenderer.enabled = true;
			shouldBeUp = true;
			currentTime = duration;
			selfTransform.localScale = scale_show;
			this.enabled = false;
		}
		else
		{
			this.enabled = true;
			meshRenderer.enabled = true;
			shouldBeUp = true;
		}
	}

	public void Hide(bool instant = false)
	{
		if (instant)
		{
			meshRenderer.enabled = false;
			shouldBeUp = false;
			currentTime = 0;
			selfTransform.localScale = scale_hide;
			this.enabled = false;
		}
		else
		{
			this.enabled = true;
			// The renderer stays on during an animated hide so the shrink is visible; OnDone turns
			// it off at the end.
			meshRenderer.enabled = true;
			shouldBeUp = false;
		}
	}

	void Update()
	{
		if (shouldBeUp)
		{
			currentTime += Time.deltaTime;

			if (currentTime >= duration)
			{
				currentTime = duration;
				OnDone();
			}
		}
		else
		{
			currentTime -= Time.deltaTime;

			if (currentTime <= 0.0f)
			{
				currentTime = 0.0f;
				OnDone();
			}
		}

		// At currentTime 0.15 the fraction is 0.15 / 0.3 = 0.5. LerpUnclamped also applies eased
		// values outside 0 to 1, so the scale can go past full size or below zero.
		selfTransform.localScale = Vector3.LerpUnclamped(scale_hide, scale_show, EasingFunction.EaseOutBack(0, 1, currentTime / duration));
	}

	public void OnDone()
	{
		if (!shouldBeUp)
		{
			meshRenderer.enabled = false;
		}
		this.enabled = false;
	}
}

/*
 * Animates a loading bar with a three-state machine on unscaled time, so it keeps moving while the
 * time scale is zero. Launch empties and shows the bar, SetCompletion sets the target it eases
 * toward, and SetAsComplete fills it quickly. The DONE state collapses the bar vertically, then
 * disables the image and this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_LoadingBar : MonoBehaviour
{
	public GameObject wrapper;
	public RectTransform parentRect;
	public Image img;
	public RectTransform imgRect;

	private enum loadingState
	{
		LOADING,
		TO_DONE,
		DONE
	}

	private float close_duration = 0.4f;
	private float close_currentTime = 0f;

	[Range(0, 1)]
	public float completion;
	private float lerpedCompletion;
	private Vector2 size = new Vector2(0, 10);
	private Vector3 scale = new Vector3(0, 1, 1);
	private Vector3 fullScale = Vector3.one;
	private Vector3 closedScale = new Vector3(1, 0, 1);

	public bool isFullyDone;
	private loadingState currentState;
	public bool readyToClose;

	//Launching by setting it's fill to 0
	public void Launch()
	{
		size = imgRect.sizeDelta;
		size.x = 0;
		scale.x = 0;
		scale.y = 1;
		scale.z = 1;
		imgRect.localScale = scale;
		imgRect.sizeDelta = size;

		lerpedCompletion = 0;
		completion = 0;
		isFullyDone = false;
		readyToClose = false;
		currentState = loadingState.LOADING;
		close_currentTime = 0f;
		img.enabled = true;
		wrapper.SetActive(true);
		this.enabled = true;
	}

	//Updating completion to lerp to completion
	void Update ()
	{
		switch(currentState)
		{
			case loadingState.LOADING:
			{
				// This is exponential easing: at 60 fps the factor is about 0.083, so each frame
				// closes roughly 8% of the remaining gap to completion.
				lerpedCompletion = Mathf.Lerp(lerpedCompletion, completion, Time.unscaledDeltaTime * 5);
				scale.x = lerpedCompletion;
				imgRect.localScale = scale;
			}
			break;
			
			case loadingState.TO_DONE:
			{
				// Fills at 8 units per second, so going from 0.5 to full takes about 0.06 s,
				// whatever completion holds.
				lerpedCompletion += Time.unscaledDeltaTime * 8;
				if(lerpedCompletion >= 1)
				{
					lerpedCompletion = 1;
					currentState = loadingState.DONE;
				}

				scale.x = lerpedCompletion;
				imgRect.localScale = scale;
			}
			break;

			case loadingState.DONE:
			{
				float t = close_currentTime / close_duration;
				if(t >= 1)
				{
					t = 1;
					isFullyDone = true;
					img.enabled = false;
					this.enabled = false;
				}

				// Sets the whole scale, so x jumps to full while y shrinks to zero over 0.4 s; t
				// is read before time advances, so the final frame applies exactly t = 1.
				scale = Vector3.Lerp(fullScale, closedScale, EasingFunction.EaseOutCubic(0,1, t));
				imgRect.localScale = scale;
				close_currentTime += Time.unscaledDeltaTime;
			}
			break;
		}
	}

	//Tells the bar to complete the bar and close itself once done
	public void Close()
	{
		currentState = loadingState.DONE;
		this.enabled = true;
	}

	public void SetAsComplete()
	{
		completion = 1;
		currentState = loadingState.TO_DONE;
		this.enabled = true;
	}

	public void SetCompletion(float t)
	{
		completion = t;
	}
}

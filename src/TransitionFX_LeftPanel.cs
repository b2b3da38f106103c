/*
 * Wipes a UI panel horizontally by scaling its x axis along an animation curve. It pivots on the
 * left edge when opening and on the right edge when closing. Open or Close resets the timer and
 * enables the component, then Update drives the scale. One frame after progress reaches 1,
 * OnFinish hides the image and disables the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransitionFX_LeftPanel : TransitionFX {

	public RectTransform Panel;
	public RectTransform RefPanel;

	public Image Panel_Img;

	private Vector3 currentScale = new Vector3(0f, 1f, 1f);

	public override void Open (float duration, AnimationCurve curve) {

		if(curve == null) curve = DefaultOpenCurve;
		CurrentCurve = curve;

		timeOnStart = Time.fixedTime;
		CurrentTime = 0;
		CurrentDuration = duration;

		Panel_Img.enabled = true;

		Panel.pivot = new Vector2(0f, 0.5f);

		currentScale = new Vector3(0f, 1f, 1f);
		Panel.localScale = currentScale;

		CurrentAction = TransitionFX.TransitionAction.OPEN;
		isDone = false;
		enabled = true;

	}
	public override void Close (float duration, AnimationCurve curve) {

		if(curve == null) curve = DefaultCloseCurve;
		CurrentCurve = curve;

		timeOnStart = Time.fixedTime;
		CurrentTime = 0;
		CurrentDuration = duration;

		Panel_Img.enabled = true;

		Panel.pivot = new Vector2(1f, 0.5f);

		currentScale = new Vector3(1f, 1f, 1f);
		Panel.localScale = currentScale;

		CurrentAction = TransitionFX.TransitionAction.CLOSE;
		isDone = false;
		enabled = true;

	}
	public override void OnFinish () {
		Panel_Img.enabled = false;
		enabled = false;
	}

	public void Update () {
		if(isDone) OnFinish();

		// Progress runs from 0 to 1, and because CurrentTime is clamped at CurrentDuration it
		// reaches exactly 1; for example, a duration of 0.5 with 0.2 s frames gives 0, 0.4, 0.8,
		// 1.
		float mod = CurrentTime/ CurrentDuration;

		if(CurrentAction == TransitionFX.TransitionAction.OPEN) {
			// Opening shrinks the panel: a curve value of 0 gives full width and 1 gives zero
			// width.
			currentScale.x = Mathf.Lerp(1f, 0f, CurrentCurve.Evaluate(mod));
		} else {
            currentScale.x = Mathf.Lerp(0f, 1f, CurrentCurve.Evaluate(mod));
		}
		Panel.localScale = currentScale;

		if(Mathf.Approximately(mod, 1)) {
			isDone = true;
			return;
		}
		CurrentTime = Mathf.MoveTowards(CurrentTime, CurrentDuration, Time.deltaTime);
    }

	
	
}

/*
 * Places a UI speech bubble over a world-space speaker each LateUpdate: the speaker's bubble
 * origin is projected to canvas coordinates, offset, clamped to the screen edges and above any
 * choice bubble, then eased into place. The pointer called phyla is turned toward the speaker and
 * slid along the bubble to make up for horizontal clamping. Size, scale and a short shake are also
 * eased per frame. Close clears the target so the bubble shrinks and turns itself off; Launch
 * restarts it.
 */
using UnityEngine;
using TMPro;

public class SpeechBubble : MonoBehaviour
{
	[ReadOnly]
	public dialogueModule target;

	[Space]
	public Vector3 worldOffset;
	public Vector2 canvasOffset;
	private Vector2 screenClampMin;
	private Vector2 screenClampMax;

	public RectTransform rectTran;
	public TextMeshProUGUI text;
	public RectTransform canvasRect;
	public RectTransform backgroundRect;

	public bool addChoice = false;
	public ChoiceBubble ChoiceBubble;

	public RectTransform phyla;

	/// <summary>
	/// Smoothed anchored position that Move eases toward its target each frame.
	/// </summary>
	private Vector2 CurrentPosition = Vector2.zero;

	#region RESIZING AND SCALE

	private       Vector2 prevSize    = Vector2.zero;
	private       float Shake_CurrentTime;
	private       bool isShaking      = false;
	private       Vector2 oriPoint;

	/// <summary>
	/// Length of the shake in seconds; ShakeUpdate counts against it.
	/// </summary>
	private       float Shake_Duration = 0.5f;
	private       Vector2 desiredSize = Vector2.zero;
	private       float resizeLerp    = 0f;

	/// <summary>
	/// Rate at which the resize progress rises per second: at 10 a resize finishes in 0.1 s.
	/// </summary>
	public float Lerp_Resize = 10f;
	private float Lerp_Move = 25f;
	private float Lerp_Scale = 30f;

	public float phylaClamp = 80f;

	public void SetDesiredSize(Vector2 newSize)
	{
		// The ease starts from the current size, so a resize in progress carries on from where it
		// is.
		prevSize = rectTran.sizeDelta;
		desiredSize = newSize;
		resizeLerp = 0f;
	}

	private void SetClamp()
    {
		// Bounds for the bubble's anchored position, taken from the difference between the canvas
		// and background rects.
		screenClampMin = canvasRect.rect.min - backgroundRect.rect.min;
		screenClampMax = canvasRect.rect.max - backgroundRect.rect.max;
	}

	#endregion
	#region SHAKE BUBBLE

	public void ShakeIt()
	{
		isShaking = true;
		Shake_CurrentTime = 0f;
	}

	public void ShakeUpdate(ref Vector2 pos)
	{
		// Offsets start at up to 10 units on each axis and fade as 1 minus ease-out-cubic; after
		// 0.5 s the factor is 0 and shaking stops.
		float t = Shake_CurrentTime / Shake_Duration;
		if (t >= 1f)
		{
			t = 1f;
			isShaking = false;
		}
		else
			Shake_CurrentTime += Time.deltaTime;

		float shakeFactor = EasingFunction.EaseOutCubic(0f, 1f, t);
		shakeFactor = 1f - shakeFactor;

		pos.x += UnityEngine.Random.Range(-10f, 10f) * shakeFactor;
		pos.y += UnityEngine.Random.Range(-10f, 10f) * shakeFactor;
	}

	#endregion

	public void SetInstantSize(Vector2 newSize)
	{
		desiredSize = newSize;
		rectTran.sizeDelta = newSize;
	}

	public void Close()
	{
		target = null;
	}
	
	bool Shrink()
	{
		rectTran.localScale = Vector3.Lerp(rectTran.localScale, Vector3.zero, Time.deltaTime * Lerp_Scale);

		// Lerping toward zero never lands exactly, so below 0.05 the scale snaps to zero and
		// reports the shrink as done.
		if(rectTran.localScale.x > .05f)
		{
			return false;
		}
		else
        {
			rectTran.localScale = Vector2.zero;
			return true;
		}
	}

	private void Grow()
	{
		rectTran.localScale = Vector3.Lerp(rectTran.localScale, Vector3.one, Time.deltaTime * Lerp_Scale);
	}

	void LateUpdate()
	{
		if(target != null)
        {
			Grow();
			Resize();
			oriPoint = target.GetBubbleOrigin();
			Move(oriPoint);
			
		}
        else
        {
			// Turns the component off once shrinking is done; until then it stays on and keeps
			// shrinking.
			enabled &= !Shrink();
        }
	}

	public void Launch(dialogueModule worldTarget)
	{
		target = worldTarget;
		oriPoint = target.GetBubbleOrigin();
		// Jumps straight to position so the bubble does not slide in from its last location.
		Move(oriPoint, true);

		// A bubble that is still shrinking is reused at its current size; only a disabled one
		// restarts small at zero scale.
		if (!enabled)
        {
			prevSize = Vector2.zero;
			rectTran.sizeDelta = Vector2.one * 10f;
			rectTran.localScale = Vector3.zero;
			enabled = true;
		}
    }
	
	private void Resize()
    {
		// Resize progress moves linearly to 1, then an ease-out curve blends from prevSize to
		// desiredSize.
		resizeLerp = Mathf.MoveTowards(resizeLerp, 1f, Time.deltaTime * Lerp_Resize);
		rectTran.sizeDelta = Vector2.Lerp(prevSize, desiredSize, EasingFunction.EaseOutQuart(0f, 1f, resizeLerp));
	}

    private void Move(Vector3 worldPosition,bool instant = false)
    {
        Vector2 ViewportPosition = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(worldPosition);
        // Maps the viewport point into canvas units around the center: with x 0.75 on a 1920-wide
        // canvas, x becomes 480.
        Vector2 CanvasPositionOriginal = new Vector2(
    ((ViewportPosition.x - 0.5f) * canvasRect.sizeDelta.x),
    ((ViewportPosition.y - 0.5f) * canvasRect.sizeDelta.y));

        Vector2 relativePosition = (worldPosition - target.GetOriginPoint()).normalized;
        // Vector2.Angle is 0 to 180, so after the clamp the angle is 0 to 40 degrees.
        float angle = Mathf.Clamp(Vector2.Angle(Vector2.up, relativePosition),-40f,40f);

        //Angle calc because the above one goes from 0 to 180 only
        if (Vector3.Cross(Vector2.up, relativePosition).z < 0)
        {
            // A negative cross z means the direction leans right. With a 30 degree lean, the right
            // side gives 330 + 180, so 150 degrees, and the left side gives 210.
            angle = 360 - angle;
        }

        angle = 180 + angle;
        phyla.localEulerAngles = Vector3.forward * angle;

        CanvasPositionOriginal.x += canvasOffset.x;
        CanvasPositionOriginal.y += canvasOffset.y;

        SetClamp();
        bool isChoice = false;

        if (addChoice)
        {
            isChoice = true;
        }

        // Keeps 30 units of margin from the horizontal clamp bounds.
        float CanvasPositionX = Mathf.Clamp(CanvasPositionOriginal.x, screenClampMin.x + 30f, screenClampMax.x - 30f);

        // The x lost to clamping is moved onto the pointer so it still aims at the speaker, held 5
        // units inside each half of the bubble width.
        phyla.localPosition = Vector2.right * Mathf.Clamp(CanvasPositionOriginal.x - CanvasPositionX, -rectTran.sizeDelta.x/2f + 5f, rectTran.sizeDelta.x/2f - 5f);
        //Redo after clamp
        phyla.localEulerAngles = Vector3.forward * angle;

        if (isChoice)
        {
            // With a choice bubble, the speech bubble is pushed up to at least 15 units above the
            // choice bubble's top.
            if (CanvasPositionOriginal.y < ChoiceBubble.rectTran.localPosition.y + ChoiceBubble.rectTran.rect.size.y + 15)
                CanvasPositionOriginal.y = ChoiceBubble.rectTran.localPosition.y + ChoiceBubble.rectTran.rect.size.y + 15f;
        }
        CanvasPositionOriginal.x = CanvasPositionX;
        // The 30-unit lift is added before the vertical clamp, so the screen bounds still win.
        CanvasPositionOriginal.y = Mathf.Clamp(CanvasPositionOriginal.y + 30f, screenClampMin.y, screenClampMax.y);

        if (!instant)
            CurrentPosition = Vector2.Lerp(CurrentPosition, CanvasPositionOriginal, Time.deltaTime * Lerp_Move);
        else
            CurrentPosition = CanvasPositionOriginal;

        // The shake is added after easing, so it never enters the smoothed position.
        if (isShaking)
            ShakeUpdate(ref CurrentPosition);

        rectTran.anchoredPosition = CurrentPosition;
    }
}

/*
 * Places selector arrows on the left and/or right edge of a target RectTransform and plays
 * scale-punch animations on them. SetArrow reads the target's world corners, enables only the
 * images for the chosen ArrowType and moves the matching rects to edge midpoints, while Unselect
 * hides every arrow and disables the component. Each Punch method snaps one arrow to PunchScale,
 * resets its timer and enables the component, so Update eases that arrow back to unit scale.
 * Update switches the component off once no punch is active.
 */
using UnityEngine.UI;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Used for fancy settings menus, positions an arrow left/right/both at a given RectTransform (in world space, at the middle of its left/right edges), for example "&lt; Some option &gt;".
/// Call PunchLeft(), PunchRight(), PunchDouble_Left() or PunchDouble_Right() to play a scale punch animation on the matching arrow; menu sounds are handled separately.
/// </summary>
public class UI_MenuArrow : MonoBehaviour {
	/// <summary>
	/// LEFT and RIGHT show a single arrow, BOTH shows the separate double-arrow pair rather than
	/// the two single arrows, and NONE hides all four images.
	/// </summary>
	public enum ArrowType { NONE=0, LEFT=1, BOTH=2, RIGHT=3 };
	public enum PunchTarget {LEFT, RIGHT, DOUBLE_LEFT, DOUBLE_RIGHT};

	[TitleAttribute("Left arrow")]
	public RectTransform LeftArrow_Rect;
	public Image LeftArrow_Image;

	[SpaceAttribute, TitleAttribute("Right arrow")]
	public RectTransform RightArrow_Rect;
	public Image RightArrow_Image;
	
	[SpaceAttribute, TitleAttribute("Double arrow")]
	public RectTransform DoubleArrow_Left_Rect;
	public Image DoubleArrow_Left_Image;
	public RectTransform DoubleArrow_Right_Rect;
	public Image DoubleArrow_Right_Image;
	
	[SpaceAttribute, TitleAttribute("Parameters")]
	public float PunchDuration = 0.3f;
	public Vector3 PunchScale = new Vector3(1.5f, 1.5f, 1.5f);

	[SpaceAttribute, TitleAttribute("Runtime")]
	[ReadOnly] public RectTransform RectTarget; //the RectTransform target of the arrow menu
	[ReadOnly] public ArrowType arrowMode; //the current arrow mode

	/// <summary>
	/// Corner buffer reused on each SetArrow call, so no array is allocated per call.
	/// </summary>
	Vector3[] tempRect = new Vector3[4];
	Vector3 tempPosition = Vector3.zero;
	

	public void SetArrow( RectTransform target, ArrowType arrowMode)
	{
		this.RectTarget = target;
		this.arrowMode = arrowMode;
		// World corners come back as bottom-left, top-left, top-right, bottom-right; all four get
		// the left arrow's z so the arrows keep their own depth instead of the target's.
		target.GetWorldCorners(tempRect);
		tempRect[0].z = tempRect[1].z = tempRect[2].z = tempRect[3].z = LeftArrow_Rect.position.z;
		switch(arrowMode)
		{
			case ArrowType.LEFT:
				DoubleArrow_Left_Image.enabled = false;
				DoubleArrow_Right_Image.enabled = false;
				RightArrow_Image.enabled = false;
					
				LeftArrow_Image.enabled = true;
				LeftArrow_Rect.localScale = Vector3.one;
				// Corners 0 and 1 are the ends of the left edge, so their halfway point is its
				// middle: for corners (0,0),(0,10),(20,10),(20,0) the arrow goes to (0,5).
				tempPosition = Vector3.Lerp(tempRect[0], tempRect[1], 0.5f);
				LeftArrow_Rect.position = tempPosition;
			break;

			case ArrowType.RIGHT:
				DoubleArrow_Left_Image.enabled = false;
				DoubleArrow_Right_Image.enabled = false;
				RightArrow_Image.enabled = true;
				
				LeftArrow_Image.enabled = false;
				RightArrow_Rect.localScale = Vector3.one;
				// Corners 2 and 3 are the ends of the right edge; with the same example corners
				// the arrow goes to (20,5).
				tempPosition = Vector3.Lerp(tempRect[2], tempRect[3], 0.5f);
				RightArrow_Rect.position = tempPosition;
			break;
		
			case ArrowType.BOTH:
				DoubleArrow_Left_Image.enabled = true;
				DoubleArrow_Right_Image.enabled = true;
				RightArrow_Image.enabled = false;
				
				LeftArrow_Image.enabled = false;
				DoubleArrow_Left_Rect.localScale = Vector3.one;
				DoubleArrow_Right_Rect.localScale = Vector3.one;
				tempPosition = Vector3.Lerp(tempRect[0], tempRect[1], 0.5f);
				DoubleArrow_Left_Rect.position = tempPosition;
				tempPosition = Vector3.Lerp(tempRect[2], tempRect[3], 0.5f);
				DoubleArrow_Right_Rect.position = tempPosition;
			break;
		
			// NONE only hides images; RectTarget and arrowMode are still set above, unlike
			// Unselect, which clears them.
			case ArrowType.NONE:
				DoubleArrow_Left_Image.enabled = false;
				DoubleArrow_Right_Image.enabled = false;
				RightArrow_Image.enabled = false;
				
				LeftArrow_Image.enabled = false;
			break;
		}
		
	}

	public void Unselect()
	{
		DoubleArrow_Left_Image.enabled = false;
		DoubleArrow_Right_Image.enabled = false;
		RightArrow_Image.enabled = false;
		LeftArrow_Image.enabled = false;
		this.RectTarget = null;
		this.arrowMode = ArrowType.NONE;
		// Disabling the component stops Update, so a punch still in progress holds its current
		// scale until a Punch call re-enables the component.
		this.enabled = false;
	}

    private bool isPunchingDoubleLeft = false;
    private float punchDoubleLeft_CurrentTime = 0f;

    private bool isPunchingDoubleRight = false;
    private float punchDoubleRight_CurrentTime = 0f;

    private bool isPunchingLeft = false;
    private float punchLeft_CurrentTime = 0f;

    private bool isPunchingRight = false;
    private float punchRight_CurrentTime = 0f;

    /// <summary>
    /// Advances every active punch this frame; the counter lets the component disable itself once
    /// all four flags are false, which happens the frame after the last punch reaches its end.
    /// </summary>
    void Update() {
        int numPunches = 0;
        if(isPunchingDoubleLeft) {
            UpdatePunch_DoubleLeft();
            ++numPunches;
        }
        if(isPunchingDoubleRight) {
            UpdatePunch_DoubleRight();
            ++numPunches;
        }
        if(isPunchingLeft) {
            UpdatePunch_Left();
            ++numPunches;
        }
        if(isPunchingRight) {
            UpdatePunch_Right();
            ++numPunches;
        }
        if(numPunches == 0) {
            enabled = false;
        }
    }

    /// <summary>
    /// Starts at full PunchScale at once; calling it again mid-punch restarts from zero time.
    /// </summary>
    public void PunchDouble_Left() {
        isPunchingDoubleLeft = true;
        punchDoubleLeft_CurrentTime = 0f;
        DoubleArrow_Left_Rect.localScale = PunchScale;
        enabled = true;
    }

	/// <summary>
	/// interpol is computed before the timer advances, so the first frame shows PunchScale exactly.
	/// With PunchDuration 0.3, after 0.15 s of unscaled time interpol is 0.5; once it reaches 1 it
	/// is clamped, the scale lands on one and the flag clears. Unscaled time keeps the animation
	/// running when Time.timeScale is zero, and Vector3.Lerp clamps its factor to [0,1].
	/// </summary>
	private void UpdatePunch_DoubleLeft()
	{
		float interpol = punchDoubleLeft_CurrentTime/PunchDuration;

		if(interpol >= 1.0f)
		{
			interpol = 1.0f;
			isPunchingDoubleLeft = false;
		}
		else
		{
			punchDoubleLeft_CurrentTime += Time.unscaledDeltaTime;
		}

		//update scale
		DoubleArrow_Left_Rect.localScale = Vector3.Lerp(PunchScale, Vector3.one, EasingFunction.EaseOutBack(0.0f, 1.0f, interpol));
	}
	
    public void PunchDouble_Right() {
        isPunchingDoubleRight = true;
        punchDoubleRight_CurrentTime = 0f;
        DoubleArrow_Right_Rect.localScale = PunchScale;
        enabled = true;
    }

	/// <summary>
	/// Same timing and easing as UpdatePunch_DoubleLeft, applied to the right double arrow.
	/// </summary>
	private void UpdatePunch_DoubleRight()
	{
		float interpol = punchDoubleRight_CurrentTime/PunchDuration;

		if(interpol >= 1.0f)
		{
			interpol = 1.0f;
			isPunchingDoubleRight = false;
		}
		else
		{
			punchDoubleRight_CurrentTime += Time.unscaledDeltaTime;
		}

		//update scale
		DoubleArrow_Right_Rect.localScale = Vector3.Lerp(PunchScale, Vector3.one, EasingFunction.EaseOutBack(0.0f, 1.0f, interpol));
	}
	
	public void PunchLeft() {
        isPunchingLeft = true;
        punchLeft_CurrentTime = 0f;
        LeftArrow_Rect.localScale = PunchScale;
        enabled = true;
    }

	/// <summary>
	/// Same timing as the double-arrow punches, on the single left arrow.
	/// </summary>
	private void UpdatePunch_Left()
	{
		float interpol = punchLeft_CurrentTime/PunchDuration;

		if(interpol >= 1.0f)
		{
			interpol = 1.0f;
			isPunchingLeft = false;
		}
		else
		{
			punchLeft_CurrentTime += Time.unscaledDeltaTime;
		}

		//update scale
		LeftArrow_Rect.localScale = Vector3.Lerp(PunchScale, Vector3.one, EasingFunction.EaseOutBack(0.0f, 1.0f, interpol));
	}

    public void PunchRight() {
        isPunchingRight = true;
        punchRight_CurrentTime = 0f;
        RightArrow_Rect.localScale = PunchScale;
        enabled = true;
    }

	/// <summary>
	/// Same again for the single right arrow.
	/// </summary>
	private void UpdatePunch_Right()
	{
		float interpol = punchRight_CurrentTime/PunchDuration;

		if(interpol >= 1.0f)
		{
			interpol = 1.0f;
			isPunchingRight = false;
		}
		else
		{
			punchRight_CurrentTime += Time.unscaledDeltaTime;
		}

		//update scale
		RightArrow_Rect.localScale = Vector3.Lerp(PunchScale, Vector3.one, EasingFunction.EaseOutBack(0.0f, 1.0f, interpol));
	}
}

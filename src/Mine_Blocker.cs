using Pikuniku;
using UnityEngine;

/// <summary>
/// Slides a blocker rigidbody between two pins when a lever fires its ON or OFF event, and draws a
/// line from the upper pin to the blocker. Open and Close only set the direction and enable the
/// component. FixedUpdate then advances CurrentLerp and disables itself at either end, so it stops
/// costing time once the blocker rests.
/// </summary>
public class Mine_Blocker : MonoBehaviour
{
	private Vector3[] points;
	public Lever lever;
	public Rigidbody2D rb;
	public LineRenderer lineRenderer;
	public Transform pin_UP, pin_DOWN;
	public bool isOpen;
	private float CurrentLerp;
	public float speed = 1.0f;

	public SFX_Object SFX_OnOpen;

	private void FixedUpdate()
	{
		if (isOpen)
		{
			// With speed 1 and a 0.02 s step, CurrentLerp gains 0.02 per step, so a full open
			// takes one second.
			CurrentLerp += Time.fixedDeltaTime * speed;
			if (CurrentLerp >= 1)
			{
				CurrentLerp = 1;
				enabled = false;
			}
		}
		else
		{
			CurrentLerp -= Time.fixedDeltaTime * speed;
			if (CurrentLerp <= 0)
			{
				CurrentLerp = 0;
				enabled = false;
			}
		}

		rb.position = Vector2.Lerp(pin_DOWN.position, pin_UP.position, CurrentLerp);
		UpdateLine();
	}

	void Start()
	{
		lever.Event_ON += Open;
		lever.Event_OFF += Close;
		SetupLine();
		// The component stays disabled until a lever event enables it, so the blocker does not
		// move on load.
		this.enabled = false;
	}

	public void Open(bool instant)
	{
		isOpen = true;
		// The sound plays only when the blocker was at rest, so reversing an open that is already
		// under way does not replay it.
		if (!enabled)
		{
			GameManager.SoundSystem.PlayW_SFX(SFX_OnOpen,rb.position,1);
		}
		enabled = true;
	}

	public void Close(bool instant)
	{
		isOpen = false;
		enabled = true;
	}

	public void SwitchState()
	{
		if (isOpen)
		{
			Close(false);
		}
		else
		{
			Open(false);
		}
	}

	private void SetupLine()
	{
		points = new Vector3[2];
		points[0] = pin_UP.position;
		points[1] = pin_DOWN.position;

		// Both points take the line renderer's depth, so the line sits on one plane whatever the
		// pins' depths are.
		points[0].z = points[1].z = lineRenderer.transform.position.z;

		UpdateLine();
	}

	public void UpdateLine()
	{
		// Only the lower end follows the blocker; points[0] stays at the upper pin set in
		// SetupLine.
		points[1] = rb.position;
		points[1].z = points[0].z;
		lineRenderer.SetPositions(points);
	}
}

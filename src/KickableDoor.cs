/*
 * Drives a door that opens only when kicked from the side named by FromDirection; a kick from the
 * other side just shakes it. Opening disables the kick module and the blocking collider. It then
 * rotates the door around y from -90 to 0, or to -180 for a left door, along curve over duration
 * seconds. With ShouldCloseBack, the door swings back and Reset restores it once Piku is farther
 * than radius from the fully open door. Update disables the component whenever no animation is
 * pending, and Open enables it again.
 */
using UnityEngine;

public class KickableDoor : MonoBehaviour
{
	[ReadOnlyAttribute]
	public bool isOpen;

	private bool isFullyOpen;

	private bool ShouldShake;

	private float CurrentShakeDuration;

	public direction FromDirection;

	public KickModule km;

	public Collider2D collido;

	public Transform doorTransform;

	public float ShakeDuration = 0.30f;

	/// <summary>
	/// Captured from the door's local z in Start, so shaking and resets keep the door's depth.
	/// </summary>
	private float zIndex = 6f;

	public float RandomShakeRange = 0.15f;

	public float duration;

	private float CurrentDuration;

	public AnimationCurve curve;

	[Space]
	public bool ShouldCloseBack;

	public float radius = 5f;

	private bool isClosingBack;

	private void Start()
	{
		zIndex = doorTransform.localPosition.z;
		km.Event_Kicked += Open;
	}

	private void Open(NPC npc, Vector2 position, Vector2 kickDirection)
	{
		// The kicker is on the wrong side: the door is right of the kicker while FromDirection is
		// right, or the reverse.
		if ((doorTransform.position.x > npc.bodyTransform.position.x && FromDirection == direction.right) || (doorTransform.position.x < npc.bodyTransform.position.x && FromDirection == direction.left))
		{
			ShouldShake = true;
			CurrentShakeDuration = 0f;
			base.enabled = true;
			return;
		}
		km.enabled = false;
		isOpen = true;
		collido.enabled = false;
		CurrentDuration = 0f;
		base.enabled = true;
	}

	public void Reset()
	{
		km.enabled = true;
		isOpen = false;
		collido.enabled = true;
		isFullyOpen = false;
	}

	private void Update()
	{
		if (isOpen)
		{
			if (ShouldCloseBack && isFullyOpen)
			{
				if (!isClosingBack)
				{
					// Restarts the close timer every frame until Piku leaves the radius.
					isClosingBack = Vector2.Distance(LevelSpecific.S.Piku.bodyTransform.position, doorTransform.position) > radius;
					CurrentDuration = 0f;
				}
				else
				{
					if (!Mathf.Approximately(CurrentDuration, duration))
					{
						CurrentDuration = Mathf.MoveTowards(CurrentDuration, duration, Time.deltaTime);
						doorTransform.localEulerAngles = Vector3.up * Mathf.Lerp(FromDirection == direction.left ? (-180) : 0, -90f, curve.Evaluate(CurrentDuration / duration));
						return;
					}
					doorTransform.localEulerAngles = Vector3.up * -90f;
					isClosingBack = false;
					Reset();
					base.enabled = false;
				}
				return;
			}
			if (ShouldShake)
			{
				doorTransform.localPosition = Vector3.forward * zIndex;
				ShouldShake = false;
			}
			if (!Mathf.Approximately(CurrentDuration, duration))
			{
				CurrentDuration = Mathf.MoveTowards(CurrentDuration, duration, Time.deltaTime);
				doorTransform.localEulerAngles = Vector3.up * Mathf.Lerp(-90f, FromDirection == direction.left ? (-180) : 0, curve.Evaluate(CurrentDuration / duration));
			}
			else
			{
				isFullyOpen = true;
				doorTransform.localEulerAngles = Vector3.up * (FromDirection == direction.left ? (-180) : 0);
				// The component stays enabled only when it must later watch for closing back.
				base.enabled &= ShouldCloseBack;
			}
			return;
		}
		if (ShouldShake)
		{
			if (!Mathf.Approximately(CurrentShakeDuration, ShakeDuration))
			{
				// Shake amplitude shrinks linearly. Halfway through the default 0.30 s, the offset
				// is random within ±0.075.
				doorTransform.localPosition = Vector3.forward * zIndex + Vector3.right * (Random.Range(0f - RandomShakeRange, RandomShakeRange) * (1f - CurrentShakeDuration / ShakeDuration));
				CurrentShakeDuration = Mathf.MoveTowards(CurrentShakeDuration, ShakeDuration, Time.deltaTime);
			}
			else
			{
				doorTransform.localPosition = Vector3.forward * zIndex;
				ShouldShake = false;
			}
		}
		else
		{
			base.enabled = false;
		}
	}

	public void InstantOpen()
	{
		doorTransform.localEulerAngles = Vector3.up * (FromDirection == direction.left ? (-180) : 0);
		base.enabled = false;
		collido.enabled = false;
		km.enabled = false;
	}
}

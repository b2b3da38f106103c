/*
 * Eyes that appear when the player enters the trigger, blink a few times at random intervals, then
 * vanish. The component's enabled flag doubles as the showing state, so the trigger is ignored
 * while the eyes are out.
 */
using UnityEngine;

public class Mine_WormsEyes : MonoBehaviour
{
	public MeshRenderer rendo;

	private bool isBlinking;

	private float nextBlink = 0f;

	private float nextOpenEyes = 0f;

	private int blinkCount = 4;

	private void Start()
	{
		rendo.enabled = false;
		base.enabled = false;
	}

	private void OnTriggerEnter2D(Collider2D hit)
	{
		if (!base.enabled && hit.IsPiku())
		{
			Launch();
		}
	}

	private void Launch()
	{
		// Integer Range excludes the upper bound, so the count is 3 to 6.
		blinkCount = Random.Range(3, 7);
		rendo.enabled = true;
		nextBlink = Time.time + Random.Range(0.1f, 3f);
		base.enabled = true;
	}

	private void Close()
	{
		rendo.enabled = false;
		base.enabled = false;
	}

	private void Update()
	{
		if (isBlinking)
		{
			if (!(Time.time < nextOpenEyes))
			{
				rendo.enabled = true;
				nextBlink = Time.time + Random.Range(0.1f, 3f);
				isBlinking = false;
			}
			return;
		}
		if (Time.time < nextBlink)
		{
			return;
		}
		blinkCount--;
		// The count is decremented before the check, so a count of 3 gives two blinks and closes
		// on the third timer; the eyes also close early when no camera sees them.
		if (!rendo.isVisible || blinkCount <= 0)
		{
			Close();
			return;
		}
		isBlinking = true;
		rendo.enabled = false;
		// Each blink hides the eyes for 0.1 s before the branch above shows them and picks the
		// next delay of 0.1 to 3 s.
		nextOpenEyes = Time.time + 0.1f;
	}
}

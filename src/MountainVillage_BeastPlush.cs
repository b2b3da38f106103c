/*
 * Swings a plush on contact from the player. The component stays disabled while idle, so Update
 * runs only during a swing; each swing is a sine wobble whose amplitude fades linearly to zero
 * over duration.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class MountainVillage_BeastPlush : MonoBehaviour
{
	public Transform ToSwing;

	float CurrentTime;
	float CurrentAbsTime;
	public float maxAngle = 30;
	public float duration = 5;
	public float SwingSpeed = 5;
	int CurrentSign = 1;
	Vector3 CurrentAngle = Vector3.zero;

	public void OnTriggerEnter2D(Collider2D collision)
	{
		// A hit during a running swing is ignored; the plush swings away from the player's side.
		if (enabled) return;
		if (!collision.IsPiku()) return;

		Swing(ToSwing.position.x > LevelSpecific.S.lastAskedPiku.bodyTransform.position.x ? 1 : -1);
	}

	public void Swing(int direction)
	{
		if (enabled) return;

		this.CurrentSign = direction;
		this.CurrentTime = duration;
		this.CurrentAbsTime = 0;
		this.enabled = true;
		
	}

	public void Update()
	{
		if (this.CurrentTime <= 0)
		{
			this.enabled = false;
			CurrentAngle.z = 0;
		}
		else
		{
			// The phase advances at SwingSpeed in the chosen direction. Factor drops from 1 to 0,
			// so with maxAngle 30 the peak halves to 15 halfway through duration.
			this.CurrentAbsTime += Time.deltaTime * this.CurrentSign * this.SwingSpeed;
			float Factor = this.CurrentTime / this.duration;
			this.CurrentAngle.z = Mathf.Sin(this.CurrentAbsTime) * this.maxAngle * Factor;
			this.CurrentTime -= Time.deltaTime;
		}

		this.ToSwing.localEulerAngles = this.CurrentAngle;
	}

	#region DEBUG
	[Button(ButtonSizes.Medium)]
	public void DebugSwingLeft()
	{
		Swing(-1);
	}

	[Button(ButtonSizes.Medium)]
	public void DebugSwingRight()
	{
		Swing(1);
	}
	#endregion
}

/*
 * Runs a flower platform that rises and falls once each time a collider passing IsPiku enters its
 * trigger. OnTriggerEnter2D starts the _Grow coroutine, which steps the platform rigidbody and the
 * rotating parts from Height_Norm to Height_Action in fixed-update steps. It then turns the
 * platform collider on for `duration` seconds and steps everything back down. DrawLine keeps the
 * stem line and the middle leaves at the platform's height on every step. SetUpPlant lays the same
 * pieces out at rest height from the editor.
 */
using UnityEngine;

public class FlowerPlatform : MonoBehaviour
{
	[System.Serializable]
	public class DoubleStateTransform
	{
		public Transform transf;
		public float NormalAngle;
		public float ActionAngle;
		public float tolerance = 0.05f;

		public void ToNorm(float lerp, AnimationCurve curve)
		{
			// Mathf.Lerp clamps its factor, so curve values above 1 or below 0 hold the part at
			// the end angle.
			transf.localEulerAngles = Vector3.forward * Mathf.Lerp(ActionAngle, NormalAngle, curve.Evaluate(lerp));
		}
		public void ToAction(float lerp, AnimationCurve curve)
		{
			transf.localEulerAngles = Vector3.forward * Mathf.Lerp(NormalAngle, ActionAngle, curve.Evaluate(lerp));
		}
	}

	#region parameters
	/// <summary>
	/// Seconds the platform stays raised with its collider on, counted with Time.time.
	/// </summary>
	public float duration = 5;
	/// <summary>
	/// Used as the length in seconds of each move: t grows by fixedDeltaTime until it reaches this
	/// value, so 30 gives a 30-second rise.
	/// </summary>
	public float speed = 30;
	public DoubleStateTransform[] FlowerParts;
	#endregion

	#region references
	public Rigidbody2D Pin;
	public Transform selfTransform;
	public float Height_Norm;
	public float Height_Action;
	public SpringJoint2D joint;
	public Rigidbody2D platform;
	public Collider2D platformCollider;
	public Transform platformTransform;
	public LineRenderer line;
	public EdgeCollider2D triggerCollider;
	public Transform middleLeaves;
	public SFX_Object SFX_ShootUp;
	public SFX_Object SFX_ShootDown;
	#endregion

	#region FSM
	public FlowerStateEnum flowerState;
	public AnimationCurve curveGrow;
	public AnimationCurve curveShrink;
	/// <summary>
	/// Set for the whole rise, hold and fall, so a second trigger entry cannot start an overlapping
	/// coroutine.
	/// </summary>
	private bool active;
	public enum FlowerStateEnum
	{
		RESTING,
		ACTIVE,
		TOREST,
	}
	#endregion

	#region methods
	#region drawing line !

	[ExposeInEditor()] 
	public void SetUpPlant()
	{
		line.SetPosition(1, Vector3.up * Height_Norm);

		triggerCollider.points = new Vector2[2]{Vector2.zero, Vector2.up * Height_Norm};
		
		Vector3 newCenter = triggerCollider.points[1];
		newCenter.z = -0.1f;
		platformTransform.localPosition = newCenter;


		middleLeaves.localPosition = Vector3.up * Mathf.Lerp(0, platformTransform.localPosition.y, 0.35f);
	}

	/// <summary>
	/// Follows the platform's current local height; a platform at y 4 puts the leaves at 1.4.
	/// </summary>
	public void DrawLine()
	{
		line.SetPosition(1, Vector3.up * platformTransform.localPosition.y);
		middleLeaves.localPosition = Vector3.up * Mathf.Lerp(0, platformTransform.localPosition.y, 0.35f);
	}
	#endregion

	#region platform inception

	public System.Collections.IEnumerator _Grow()
	{
		GameManager.SoundSystem.PlayW_SFX(SFX_ShootUp, platform.position, 1f);
		active = true;

		// The trigger stays off for the whole cycle, so contacts during the motion start nothing.
		triggerCollider.enabled = false;
		// go to action
		float t = 0f;
		while(t < speed)
		{
			DrawLine();
			// Both ends are taken from selfTransform's world position on each step. MovePosition
			// only takes effect in the next physics step, which is why the loop yields
			// WaitForFixedUpdate.
			platform.MovePosition(Vector2.Lerp((Vector2)selfTransform.position + Vector2.up * Height_Norm, (Vector2)selfTransform.position + Vector2.up * Height_Action, curveGrow.Evaluate(t/speed)));
			for(int i = 0; i < FlowerParts.Length; i++) FlowerParts[i].ToAction(t/speed, curveGrow);
			yield return Yields.WaitForFixedUpdate;
			t += Time.fixedDeltaTime;
		}
		
		// The platform becomes solid only once it has finished rising.
		platformCollider.enabled = true;

		// The loop ends with t/speed just below 1, so the end pose is set exactly here.
		platform.MovePosition((Vector2)selfTransform.position + Vector2.up * Height_Action);
		for(int i = 0; i < FlowerParts.Length; i++) FlowerParts[i].ToAction(1, curveGrow);
		DrawLine();
		//time pass
		float timeOnStart = Time.time;
		while(Time.time < timeOnStart + duration) yield return null;
		// The collider turns off before the fall, so nothing rides the platform down.
		platformCollider.enabled = false;
		
		GameManager.SoundSystem.PlayW_SFX(SFX_ShootDown, platform.position, 1f);
		// go back to norm
		t = 0f;
		while(t < speed)
		{
			DrawLine();
			platform.MovePosition(Vector2.Lerp((Vector2)selfTransform.position + Vector2.up * Height_Action, (Vector2)selfTransform.position + Vector2.up * Height_Norm, curveShrink.Evaluate(t/speed)));
			for(int i = 0; i < FlowerParts.Length; i++) FlowerParts[i].ToNorm(t/speed, curveShrink);
			yield return Yields.WaitForFixedUpdate;
			t += Time.fixedDeltaTime;
		}
		platform.MovePosition((Vector2)selfTransform.position + Vector2.up * Height_Norm);
		for(int i = 0; i < FlowerParts.Length; i++) FlowerParts[i].ToNorm(1f, curveGrow);
		DrawLine();

		// active is cleared here, but the trigger returns only after Yields.WaitForASec.
		active = false;
		yield return Yields.WaitForASec;
		triggerCollider.enabled = true;
	}

	#endregion
	#endregion

	#region unity editor
	public void OnTriggerEnter2D(Collider2D hit)
	{
		// Starts a cycle only when none is running and the entering collider passes IsPiku.
		if(!active && hit.IsPiku()) StartCoroutine(_Grow());
	}
	#endregion
}

/*
 * Animates a flower stem drawn as a quadratic Bézier curve in a LineRenderer, keeping a top object
 * (and an optional middle object) on the curve. When Piku enters the trigger while the component
 * is idle, Piku's horizontal speed sets the strength and its side sets the direction. Launch then
 * resets the clock and enables the component. Update advances a 0..1 factor over duration, either
 * bending the stem in damped waves or spinning the top object. When the factor reaches 1 the
 * component disables itself, which also reopens it to new triggers.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

public class Flower : MonoBehaviour
{
	public enum FlowerAnimation
    {
		BEND,
		SPIN
    }

	[Header("References")]
	public LineRenderer lineRenderer;
	public EdgeCollider2D edgeCollider;
	public Transform topObject;
	
	[Space]
	public FlowerAnimation animationType;
	
	[Space]
	public bool useMiddleObject;
	[ShowIf("useMiddleObject")][OnValueChanged("EDITOR_Setup", false)]
	public Transform middleObject;

	private Transform _selfTransform;
	Transform selfTransform { get {
			if (_selfTransform == null)
			{
				_selfTransform = transform;
			}
			return _selfTransform;
		} 
	}

	[Header("Parameters")]
	[Range(0.1f,10)][OnValueChanged("EDITOR_Setup", false)]
	public float height = 3f;
	[Range(0f,1f)][OnValueChanged("EDITOR_Setup", false)][ShowIf("animationType", FlowerAnimation.BEND)]
	public float bendHeight = 0.5f;
	public int lineResolution = 12;

	[Space][ShowIf("animationType", FlowerAnimation.BEND)]
	public int waveCount = 5;
	public float duration = 10;
	[Range(0f,90)][ShowIf("animationType", FlowerAnimation.BEND)]
	public float maxAngle = 20;

	[ShowIf("useMiddleObject")][OnValueChanged("EDITOR_Setup", false)]
	[Range(0,1)]
	public float middleObjectPosition = 0.5f;

	private float currentTime;
	private int currentDirection = 1;
	private float piValue;
	private float bendValue;
	/// <summary>
	/// Sized to lineResolution in Start; index 0 is never written, so the first point stays at the
	/// local origin where the curve starts.
	/// </summary>
	private Vector3[] points;

	public SFX_Object SFX_OnBend;

	Vector2 middlePoint;
	Vector2 endPoint;
	float velocityMultiplier;

	private void Start ()
	{
		points = new Vector3[lineResolution];
		lineRenderer.positionCount = lineResolution;
	}

	private void OnTriggerEnter2D (Collider2D collision)
	{
		// Enabled means an animation is running, so triggers are ignored until UpdateAnimation
		// disables the component.
		if(enabled)
        {
			return;
		}
		
		if(!collision.IsPiku())
        {
			return;
		}
		// Ratio of Piku's horizontal speed to its max speed, clamped to 0..1; at half of maxSpeed
		// this gives 0.5, which halves the bend.
		velocityMultiplier = Mathf.Clamp01(Mathf.Abs(LevelSpecific.S.lastAskedPiku.bodyRb.velocity.x) / LevelSpecific.S.lastAskedPiku.maxSpeed);
		// Entering from the left gives direction 1, from the right -1.
		Launch(collision.bounds.center.x < selfTransform.position.x ? 1 : -1);
	}

	public void UpdateBend(float lerpFactor)
	{
		// A sine over waveCount half-periods, damped linearly to zero: with waveCount 5 and
		// lerpFactor 0.1 this is sin(0.5π)·0.9 = 0.9. At lerpFactor 1 it is 0, so the stem ends
		// straight.
		bendValue = Mathf.Sin(Mathf.LerpUnclamped(0, piValue, lerpFactor)) * (1-lerpFactor);
		
		middlePoint.y = height * bendHeight;

		float distanceTopObjectToMiddlePoint = height - height * bendHeight;
		float distanceBottomToMiddlePoint = height - distanceTopObjectToMiddlePoint;
		// Degrees converted to radians and scaled by speed and wave: maxAngle 20,
		// velocityMultiplier 1 and bendValue 1 give about 0.349 rad.
		float bendAngle = maxAngle * velocityMultiplier / 360 * bendValue * 2 * Mathf.PI;

		// The end point swings on a circle of that radius around the control point, the same
		// circle the selection gizmo draws.
		endPoint.x = Mathf.Sin(bendAngle) * distanceTopObjectToMiddlePoint;
		endPoint.y = distanceBottomToMiddlePoint + Mathf.Cos(bendAngle) * distanceTopObjectToMiddlePoint;

		for (int i = 1; i < lineResolution; i++)
		{
			points[i] = Bezier.GetPoint(Vector2.zero, middlePoint, endPoint, i / (lineResolution - 1f));
		}

		topObject.localPosition = points[lineResolution-1];
		// The derivative at t = 1 aligns the top object with the end of the stem.
		topObject.up = Bezier.GetFirstDerivative(Vector2.zero, middlePoint, endPoint, 1f);

		if(useMiddleObject)
		{
			middleObject.localPosition = Bezier.GetPoint(Vector2.zero, middlePoint, endPoint, middleObjectPosition);
			middleObject.up = Bezier.GetFirstDerivative(Vector2.zero, middlePoint, endPoint, middleObjectPosition);
		}

		lineRenderer.SetPositions(points);
	}

	public void Launch(int direction)
    {
		currentDirection = direction;
		// The sign of the direction carries into the sine, so both sides bend mirrored.
		piValue = waveCount * currentDirection * Mathf.PI;
		currentTime = 0f;
		OnLaunch();

		if(SFX_OnBend)
		{
			GameManager.SoundSystem.PlayW_SFX(SFX_OnBend, selfTransform.position);
		}

		enabled = true;
    }

	public void Update ()
	{
		UpdateAnimation();
	}

	void UpdateAnimation()
	{
		float lerpFactor = currentTime / duration;

		// The final frame is clamped to exactly 1 and the component disables itself after it, so
		// the last pose drawn is the rest pose.
		if(lerpFactor >= 1)
		{
			lerpFactor = 1;
			enabled = false;
		}
		else
		{
			currentTime += Time.deltaTime;
		}

		switch(animationType)
        {
			case FlowerAnimation.BEND:
			default:
				UpdateBend(lerpFactor);
				break;
			case FlowerAnimation.SPIN:
				UpdateSpin(lerpFactor);
				break;
        }
	}

	void UpdateSpin(float lerpFactor)
	{
		// Turns one full circle in the launch direction back to 0, with ease-out.
		topObject.localEulerAngles = Vector3.forward * Mathf.Lerp((float)currentDirection * 360, 0, EasingFunction.EaseOutQuad(0, 1f, lerpFactor));
	}

	// GIZMOS ////////////////////////////////////////////////////////////////////////////
	public virtual void OnLaunch()
	{

	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;

		Vector2 pos = transform.position;
		Gizmos.DrawLine(pos, pos + (Vector2) selfTransform.up * height);

		Gizmos.color = Color.magenta;
		float distanceTopObjectToMiddlePoint = height - height * bendHeight;
		Vector2 pos2 = pos;
		pos2.y = pos.y + height;
		pos2.y -= distanceTopObjectToMiddlePoint;
		Gizmos.DrawWireSphere(pos2, distanceTopObjectToMiddlePoint);
	}
}

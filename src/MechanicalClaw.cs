/*
 * Drives a crane claw from player 0's Rewired input. The horizontal axis powers a slider-joint
 * motor that moves the carriage, the vertical axis lengthens or shortens the rope by changing
 * every spring joint's distance, and a held button closes both claw halves by enabling their
 * constant forces. Update reads the input and handles the motor and grip, while FixedUpdate
 * applies the stored vertical axis so the rope length changes at physics rate. The two inspector
 * buttons lay the rope joints out at full or minimum length in the editor.
 */
using System;
using Pikuniku.Rumble;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;

public class MechanicalClaw : MonoBehaviour
{
	/// <summary>
	/// One half of the claw: gripping is done by toggling its ConstantForce2D, and the isCatching
	/// guard makes repeated CatchIt or Uncatch calls do nothing.
	/// </summary>
	[Serializable]
	public class Claw
	{
		public Rigidbody2D rb;

		public ConstantForce2D constantForce;

		public Collider2D[] colliders;

		[ReadOnly]
		public bool isCatching;

		public void CatchIt()
		{
			if (!isCatching)
			{
				isCatching = true;
				constantForce.enabled = true;
			}
		}

		public void Uncatch()
		{
			if (isCatching)
			{
				isCatching = false;
				constantForce.enabled = false;
			}
		}

		public void IgnoreCollision(Collider2D otherCollider)
		{
			for (int i = 0; i < colliders.Length; i++)
			{
				Physics2D.IgnoreCollision(otherCollider, colliders[i]);
			}
		}
	}

	public Claw Claw_Left;

	public Claw Claw_Right;

	public Rigidbody2D Claw_Base;

	public Rigidbody2D Rope_Base;

	public SliderJoint2D sliderJoint;

	public DistanceJoint2D[] RopeJoints;

	public SimpleLine line;

	public float horizontalForce = 5f;

	public SpringJoint2D[] springJoints;

	public float CurrentSegmentLength = 3f;

	public float MinSegmentLength;

	public float MaxSegmentLength = 3f;

	public float AscendSpeed = 5f;

	[ReadOnly]
	public bool isCatching;

	public float axisHorizontal;

	public float axisVertical;

	private int SliderCurrentDirection;

	[Button(ButtonSizes.Small)]
	public void SetSegmentsToMax()
	{
		for (int i = 0; i < RopeJoints.Length; i++)
		{
			// Joint i is placed (i+1) segment lengths below Rope_Base, so with MaxSegmentLength 3
			// the third joint sits 9 units down, and its connected anchor is offset one segment
			// length downward to match.
			RopeJoints[i].transform.position = new Vector3(Rope_Base.position.x, Rope_Base.position.y - MaxSegmentLength * (float)(i + 1), RopeJoints[i].transform.position.z);
			RopeJoints[i].connectedAnchor = Vector2.down * MaxSegmentLength;
		}
		// The claw base is moved onto the last joint, so RopeJoints must hold at least one entry.
		Claw_Base.transform.position = new Vector3(RopeJoints[RopeJoints.Length - 1].transform.position.x, RopeJoints[RopeJoints.Length - 1].transform.position.y, Claw_Base.transform.position.z);
	}

	[Button(ButtonSizes.Small)]
	public void SetSegmentsToMin()
	{
		for (int i = 0; i < RopeJoints.Length; i++)
		{
			RopeJoints[i].transform.position = new Vector3(Rope_Base.position.x, Rope_Base.position.y - MinSegmentLength * (float)(i + 1), RopeJoints[i].transform.position.z);
			RopeJoints[i].connectedAnchor = Vector2.down * MinSegmentLength;
		}
		Claw_Base.transform.position = new Vector3(RopeJoints[RopeJoints.Length - 1].transform.position.x, RopeJoints[RopeJoints.Length - 1].transform.position.y - 0.5f, Claw_Base.transform.position.z);
	}

	private void Start()
	{
		// Left and right claw colliders ignore each other so the two halves can close without
		// colliding.
		for (int i = 0; i < Claw_Right.colliders.Length; i++)
		{
			Claw_Left.IgnoreCollision(Claw_Right.colliders[i]);
		}
	}

	private void Update()
	{
		axisHorizontal = PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetAxis(0);
		axisVertical = PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetAxis(33);
		// The 0.1 dead zone keeps small stick drift from running the motor.
		if (axisHorizontal < -0.1f || axisHorizontal > 0.1f)
		{
			// The motor is switched on only when movement starts from rest; SliderCurrentDirection
			// records that it is running so the release branch runs just once.
			if (SliderCurrentDirection == 0)
			{
				sliderJoint.useMotor = true;
			}
			SliderCurrentDirection = ((axisHorizontal < 0f) ? (-1) : 1);
			JointMotor2D motor = sliderJoint.motor;
			// Motor speed scales with the axis, e.g. axis 0.5 with horizontalForce 5 gives speed
			// 2.5, negative for the left.
			motor.motorSpeed = axisHorizontal * horizontalForce;
			sliderJoint.motor = motor;
		}
		else if (SliderCurrentDirection != 0)
		{
			// On release the motor is turned off once, leaving the slider with no motor drive.
			SliderCurrentDirection = 0;
			sliderJoint.useMotor = false;
		}
		// Button 3 held means grip; the isCatching flag makes both the close and the open happen
		// once per press.
		if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButton(3))
		{
			if (!isCatching)
			{
				isCatching = true;
				Claw_Left.CatchIt();
				Claw_Right.CatchIt();
			}
		}
		else if (isCatching)
		{
			isCatching = false;
			Claw_Left.Uncatch();
			Claw_Right.Uncatch();
		}
	}

	private void FixedUpdate()
	{
		if (axisVertical > 0.1f || axisVertical < -0.1f)
		{
			// Pushing up (positive axis) shortens the rope: axis 1, AscendSpeed 5 and a 0.02 s
			// step remove 0.1 per physics step, and the result is clamped to the min and max
			// lengths.
			CurrentSegmentLength -= axisVertical * Time.fixedDeltaTime * AscendSpeed;
			CurrentSegmentLength = Mathf.Clamp(CurrentSegmentLength, MinSegmentLength, MaxSegmentLength);
			SetSegmentsLength(CurrentSegmentLength);
		}
	}

	private void SetSegmentsLength(float length)
	{
		// Only the spring joints change at run time; the distance joints in RopeJoints keep
		// whatever the editor buttons set.
		for (int i = 0; i < springJoints.Length; i++)
		{
			springJoints[i].distance = length;
		}
	}
}

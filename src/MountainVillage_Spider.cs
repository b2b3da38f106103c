/*
 * Stages a spider that, once BreakRope is called with an NPC not to its right, breaks its rope and
 * jumps along a curve to a landing point while dragging a bridge rope behind it. The first Piku
 * entry into the trigger unfolds the hanging rope and lets the spider talk. BreakRope puts the
 * spider's body under script control and starts _SpiderJump, which moves it each physics step and
 * sets IsDone at the end.
 */
using UnityEngine;
using System.Collections;
using Pikuniku.Quest;

public class MountainVillage_Spider : MonoBehaviour
{
	public KickModule kickM;

	public PhysicLine SpiderRope;

	public NewFace SpiderFace;

	public float jumpDuration;

	public Transform landingPosition;

	public GameObject spiderObj;

	public PhysicLine SpiderBridge;

	public bool alreadyThere;

	public Transform pin1Pos;

	public Transform pin2Pos;

	public ParticleSystem SpiderFart;

	public Transform bezierPoint;

	public SFX_Object SpiderFartSFX;

	public dialogueSegment spiderBeforeSegment;

	public dialogueSegment spiderJustAfterJump;

	public dialogueSegment spiderAfterSegment;

	public dialogueModule spiderDialogueModule;

	public bool IsDone;

    public Spider spider;

    public void OnTriggerEnter2D(Collider2D collision)
	{
		if (!alreadyThere && collision.IsPiku())
		{
			SpiderRope.Unfold();
            spider.canTalk = true;
            alreadyThere = true;
		}
	}

	public void BreakRope(NPC npc)
	{
		// Does nothing when the NPC is to the right of the spider; an equal x still breaks the
		// rope.
		if (!(npc.bodyRb.position.x > spiderObj.transform.position.x))
		{
			SpiderRope.Break(rb_jump: false);
			kickM.enabled = false;
			kickM.rb.velocity = Vector2.zero;
			kickM.rb.angularVelocity = 0f;
			// Kinematic, with velocities zeroed, so only the script moves the body during the
			// jump.
			kickM.rb.isKinematic = true;
			SpiderFace.ActWithTimer(expressionEnum.surprised, 1f);
			SpiderBridge.transform.position = spiderObj.transform.position;
			// Bridge colliders stay off during the jump and are switched back on only at its end.
			for (int i = 0; i < SpiderBridge.segments.Length; i++)
			{
				SpiderBridge.segments[i].collider.enabled = false;
			}
			SpiderBridge.Unfold();
			StartCoroutine(_SpiderJump());
		}
	}

	private IEnumerator _SpiderJump()
	{
        spider.dialogueModule.isEnabled = false;
		SpiderRope.SnapLine2.enabled = false;
		SpiderFart.Play();
		GameManager.SoundSystem.PlayW_SFX(SpiderFartSFX, spiderObj.transform.position);
		Vector3 positionOnStart = kickM.rb.position;
		Vector3 middlePos = Vector3.zero;
		float angleOnStart = kickM.rb.rotation;
		bool hasBeenSet = false;
		for (int j = 0; j < SpiderBridge.segments.Length; j++)
		{
			SpiderBridge.segments[j].rb.isKinematic = true;
		}
		// Steps by fixed delta time and waits for each fixed update, so the jump lasts about
		// jumpDuration seconds; the factor never reaches 1, leaving the spider one step short of
		// landingPosition, and a zero jumpDuration skips the loop.
		for (float i = 0f; i < jumpDuration; i += Time.fixedDeltaTime)
		{
			float lerpFactor = i / jumpDuration;
			kickM.rb.rotation = Mathf.LerpAngle(angleOnStart, 0f, lerpFactor);
			Vector3 posSpider = CalculateQuadraticBezierPoint(i / jumpDuration, positionOnStart, bezierPoint.position, landingPosition.position);
			Vector3 posPinLeft = Vector3.Lerp(positionOnStart, pin1Pos.position, lerpFactor);
			Vector3 posPinRight;
			// In the first half both pins and every segment are placed by script: segment k sits
			// k/Length of the way from left pin to spider, e.g. with 10 segments segment 5 is
			// halfway.
			if (lerpFactor < 0.5f)
			{
				posPinRight = posSpider;
				for (int k = 0; k < SpiderBridge.segments.Length; k++)
				{
					SpiderBridge.segments[k].rb.MovePosition(Vector3.Lerp(posPinLeft, posPinRight, (float)k / (float)SpiderBridge.segments.Length));
				}
			}
			else
			{
				// At the first step past halfway the spider's position is stored and the segments
				// are handed back to physics; the right pin then moves from there to pin2Pos, e.g.
				// factor 0.75 gives (0.75 - 0.5) * 2 = 0.5, halfway.
				if (!hasBeenSet)
				{
					hasBeenSet = true;
					middlePos = posSpider;
					for (int l = 0; l < SpiderBridge.segments.Length; l++)
					{
						SpiderBridge.segments[l].rb.isKinematic = false;
					}
				}
				posPinRight = Vector3.Lerp(middlePos, pin2Pos.position, (lerpFactor - 0.5f) * 2f);
			}
			SpiderBridge.pinPoint1.MovePosition(posPinLeft);
			SpiderBridge.pinPoint2.MovePosition(posPinRight);
			kickM.rb.MovePosition(posSpider);
			yield return new WaitForFixedUpdate();
		}
		for (int m = 0; m < SpiderBridge.segments.Length; m++)
		{
			SpiderBridge.segments[m].collider.enabled = true;
		}
		SpiderFart.Stop();
		IsDone = true;
	}

	/// <summary>
	/// Quadratic Bezier u²·p0 + 2ut·p1 + t²·p2 with u = 1 - t; at t = 0.5 the weights are 0.25, 0.5
	/// and 0.25. The z is replaced by the spider's.
	/// </summary>
	public Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
	{
		float u = 1f - t;
		float tt = t * t;
		float uu = u * u;
		Vector3 p3 = uu * p0;
		p3 += 2f * u * t * p1;
		p3 += tt * p2;
		p3.z = spiderObj.transform.position.z;
		return p3;
	}
}

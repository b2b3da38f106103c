/*
 * Moves each popcorn along a horizontal ping-pong between limit_X_min and limit_X_max while it
 * hops vertically along jumpCurve. Start gives every popcorn a random phase and caches its local
 * position, then ties the component's enabled state to the visibility detector, so Update runs
 * only while the machine is visible. Each frame UpdatePopcorn rewrites x and y of the cached
 * position and writes it back to the transform, so z keeps its authored value.
 */
using UnityEngine;

public class HQ_PopcornMachine : MonoBehaviour {

	public float minJump = 2f;
	public float maxJump = 4f;
	public float horizontalSpeed = 5f;
	public float limit_X_min = 0f;
	public float limit_X_max = 0f;
	public Transform popcornWrapper;
	public AnimationCurve jumpCurve;

	public Popcorn[] popcorns;
	public VisibilityDetector vd;



	// Use this for initialization
	void Start () {
		for (int i = 0; i < popcorns.Length; i++) {
			popcorns [i].randomOffset = Random.Range (0f, 1f);
			popcorns [i].currentPos = popcorns[i].transform.localPosition;
		}

		vd.Event_OnVisibilityChange += OnVisibilityChange;
	}

	private void OnVisibilityChange(bool isVisible) {
		this.enabled = isVisible;
	}
	
	// Update is called once per frame
	void Update () {
		float timeStep = Time.deltaTime;
		for (int i = 0; i < popcorns.Length; i++) {
			UpdatePopcorn (i, timeStep);
		}
	}

	private void UpdatePopcorn(int index, float timeStep) {
		// PingPong(t, 1) runs 0 to 1 and back, and Lerp maps that onto the limits. For example,
		// with the popcorn's own speed at 1, an offset of 0.25 and a time of 0.5, the value is
		// 0.75, so x sits three quarters of the way toward limit_X_max.
		popcorns [index].currentPos.x = Mathf.Lerp (limit_X_min, limit_X_max, Mathf.PingPong (Time.time * popcorns [index].horizontalSpeed + popcorns[index].randomOffset, 1f));

		float normalizedJumpCurTime = popcorns [index].jump_curTime / popcorns [index].jump_dur;
		// When the jump time reaches its duration, this frame still uses the curve's end value.
		// SetJumpHeight then zeroes jump_curTime, so the next frame starts a fresh hop at a random
		// height.
		if (normalizedJumpCurTime >= 1f) {
			normalizedJumpCurTime = 1f;
			popcorns [index].SetJumpHeight (Random.Range (minJump, maxJump));
		} else {
			popcorns [index].jump_curTime += timeStep;
		}
		popcorns [index].currentPos.y = jumpCurve.Evaluate (normalizedJumpCurTime) * popcorns[index].jump_height;
		popcorns [index].transform.localPosition = popcorns[index].currentPos;
	}

	[System.Serializable]
	public class Popcorn {
		public Transform transform;
		public float horizontalSpeed = 5f;
		[HideInInspector] public Vector3 currentPos;
		[HideInInspector] public float randomOffset = 5f;
		[HideInInspector] public float jump_height = 1f;
		[HideInInspector] public float jump_dur = 0.2f;
		[HideInInspector] public float jump_curTime = 0f;

		/// <summary>
		/// The hop's duration scales with its height. A height of 3 lasts 0.9 seconds.
		/// </summary>
		public void SetJumpHeight(float jumpHeight) {
			jump_height = jumpHeight;
			jump_dur = jumpHeight * 0.3f;
			jump_curTime = 0f;
		}
	}
}

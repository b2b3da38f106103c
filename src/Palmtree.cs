/*
 * Shakes a palm tree's leaf groups when Piku enters its trigger, with each group following the
 * curve after a delay of offset times its index.
 */
using UnityEngine;
using System;

public class Palmtree : MonoBehaviour {
	public AnimationCurve curve;
	public float duration = 0.65f, 
		offset = 0.05f, 
		maxAngle1 = 15f, 
		maxAngle2 = 20f;
	[Serializable]
	public class LeavesGroup {
		public Transform leaves_L, leaves_R;
		public float maxAngle = 10f;
		float maxAngle_random = 10f;

		public void SetRotation(float lerp) {
			leaves_L.localEulerAngles = Vector3.forward * (maxAngle_random * -lerp);
			leaves_R.localEulerAngles = Vector3.forward * (maxAngle_random * lerp);
		}
		/// <summary>
		/// Each shake's swing is randomized to within 5 degrees of maxAngle.
		/// </summary>
		public void SetRandom() { maxAngle_random = maxAngle + UnityEngine.Random.Range(-5f, 5f);}
	}
	public LeavesGroup[] leaves;
	float currentTime;
	float fullDuration = 1f;
	public SFX_Object SFX_OnShake;
	void Update () {
		float lerp = currentTime / fullDuration;
		if (lerp >= 1f) {
			lerp = 1;
			enabled = false;
		} else {
			currentTime += Time.deltaTime;
		}

		for (int i = 0; i < leaves.Length; i++) {
			// For group i the curve input is (currentTime - offset * i) / duration. With offset
			// 0.05 and duration 0.65, group 2 starts at 0.1 seconds.
			float value = (currentTime - offset * i) / duration;
			leaves[i].SetRotation(curve.Evaluate(value));
		}
	}

	[Sirenix.OdinInspector.Button]
	void Launch() {
		if (enabled) { return;}
		for (int i = 0; i < leaves.Length; i++) {
			leaves[i].SetRandom();
		}
		// The total time lets the last group finish: 0.65 + 0.05 * 3 = 0.8 seconds for four
		// groups.
		fullDuration = duration + offset * (leaves.Length - 1);
		currentTime = 0f;
		enabled = true;

		GameManager.SoundSystem.PlayW_SFX(SFX_OnShake, leaves[0].leaves_L.position);
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (enabled) { return;}
		if (collision.IsPiku() == false) { return;}
		Launch();
	}
}

/*
 * Moves a worm along a WormPath. Each frame the head's travelled distance grows by Speed times
 * frame time, and each following segment sits SegmentDistance further back. The positions feed the
 * LineRenderer, the object follows the head, and optional circle colliders are offset to the other
 * segments. StartBody must fill BodyPoints before UpdateBody runs.
 */
using UnityEngine;

namespace Pikuniku.Worm {
	[ExecuteInEditMode]
	public class OldWorm : MonoBehaviour {
		//Path
		public WormPath Path;
		public float InitialDistance;

		//Colors
		[Space] public Color Color;

		//Body
		[Header("Body")] [Range(0, 10)] public int Segments = 4;
		[Range(0, 1)] public float SegmentDistance = 0.1f;

		//Mode
		public WormMode Mode;

		//Speed
		[Header("Speed")] public float Speed = 1;
		public float Offset = 0.125f;

		//Body
		[Space] public LineRenderer Body;
		private Vector3[] BodyPoints;
		private float Z;

		//Colliders
		[Header("Collider")] [Range(0, 1)] public float CollidersRadius = 0.25f;
		public PhysicsMaterial2D PhysicsMaterial;
		[HideInInspector] public CircleCollider2D[] Colliders;

		//Distance
		private float CurrentDistance;

		private void Start() {
			CurrentDistance = InitialDistance;
			// The starting z is reused for every body point, replacing the z that path positions
			// carry.
			Z = transform.position.z;

			StartBody();
		}

		private void StartBody() {
			BodyPoints = new Vector3[Segments];
			Body.positionCount = BodyPoints.Length;
			Body.startColor = Color;
			Body.endColor = Color;

			UpdateBody();
		}

		[ExposeInEditor(RuntimeOnly = false)]
		private void CreateColliders() {
			// Removing old colliders first keeps one per segment; StartBody then resizes the body
			// to match.
			DestroyColliders();
			Colliders = new CircleCollider2D[Segments];

			for (var a = 0; a < Segments; a++) {
				Colliders[a] = gameObject.AddComponent<CircleCollider2D>();
				Colliders[a].radius = CollidersRadius;
				Colliders[a].sharedMaterial = PhysicsMaterial;
			}

			StartBody();
		}

		[ExposeInEditor(RuntimeOnly = false)]
		private void DestroyColliders() {
			var colliders = gameObject.GetComponents<CircleCollider2D>();
			// DestroyImmediate also works outside play mode, where these editor buttons run.
			foreach (var collider in colliders)
				DestroyImmediate(collider);

			Colliders = null;
		}

		private void Update() {
			CurrentDistance += Speed * Time.deltaTime;

			UpdateBody();
		}

		public void UpdateBody() {
			for (var a = 0; a < BodyPoints.Length; a++) {
				var offset = a * SegmentDistance;

				// With CurrentDistance 5 and SegmentDistance 0.1, segments sit at 5, 4.9, 4.8 and
				// 4.7. In PingPong mode with MaxDistance 3, a distance of 5 becomes 1, so the worm
				// bounces between the ends instead of wrapping.
				var desiredDistance = CurrentDistance - offset;

				if (Mode == WormMode.PingPong)
					desiredDistance = Mathf.PingPong(desiredDistance, Path.MaxDistance);

				BodyPoints[a] = Path.GetPosition(desiredDistance, Offset);
				BodyPoints[a].z = Z;

				if (Colliders != null && a < Colliders.Length)
					Colliders[a].offset = BodyPoints[a] - BodyPoints[0];
			}

			Body.SetPositions(BodyPoints);
			if (BodyPoints.Length > 0)
				transform.position = BodyPoints[0];
		}
	}
}

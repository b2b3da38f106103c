/*
 * Keeps an owl idle, wiggling when kicked, until FlyAway disables kicking, opens its eyes, starts
 * the helix spin and scale, and enables FixedUpdate. FixedUpdate sets the upward speed to
 * acceleration times elapsed time, so with acceleration 2 the owl rises at 2 units per second
 * after one second. Once the visibility detector reports it unseen, physics freezes and the object
 * deactivates.
 */
using UnityEngine;

public class Owl : MonoBehaviour {
	[Header("Refs")]
	public GameObject selfGO;
	public Rigidbody2D rb;
	public VisibilityDetector vd;
	public ConstantTransformRotation constantRot;
	public MeshFilter meshFilter_eyes;
	public Mesh mesh_eyesClosed, mesh_eyesOpen;
	public AutoJuicer autoJuicer_helix, autoJuicer_body;
	public KickModule km;

	[Header("Settings")]
	public float acceleration = 2f;

	float time = 0f;

	void Start() {
		km.Event_Kicked += OnKicked;
		enabled = false;
	}
	void OnKicked(NPC npc, Vector2 point, Vector2 direction) {
		autoJuicer_body.Launch_Wiggle();
	}

	[Sirenix.OdinInspector.Button]
	public void FlyAway() {
		km.enabled = false;
		autoJuicer_body.Launch_Shake(0.1f, 0.1f, 0.5f, AutoJuicer.EasingTypes.CUBIC_OUT);
		meshFilter_eyes.sharedMesh = mesh_eyesOpen;
		enabled = true;
		constantRot.enabled = true;
		autoJuicer_helix.Launch_Scale(-autoJuicer_helix.ref_startScale, 0.4f, AutoJuicer.EasingTypes.BACK_OUT);
		time = 0f;
	}

	void FixedUpdate() {
		if (!vd.isVisible) {
			rb.isKinematic = true;
			this.enabled = false;
			selfGO.SetActive(false);
			return;
		}
		time += Time.fixedDeltaTime * acceleration;
		rb.velocity = Vector2.up * time;
	}

}

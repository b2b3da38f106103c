/*
 * A rock that kicks wear down through a sequence of meshes until it breaks. Start reads the saved
 * destroyed flag: a whole rock subscribes OnKick to its KickModule, and an already destroyed rock
 * is hidden at once. Each kick advances kickCount, swaps the mesh, aims and plays the kick
 * particles, and starts a short shake that Update plays out. Once kickCount passes the last mesh
 * index, the rock is destroyed, saved and hidden, and it plays sound, particles and rumble for the
 * kicking player.
 */
using UnityEngine;


public class BreakableRock : MonoBehaviour {


	public Transform meshTransform;
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public Collider2D collido;
	public Mesh[] meshes;
	public ParticleSystem particles;
	public bool isDestroyed;
	public SaveBool saveBool;
	public KickModule km;
	public SFX_Object SFX_Destroyed;

	public Transform kickParticles_Transform;
	public ParticleSystem kickParticles;
	public ParticleSystem particles_exploded;

	[ReadOnly] public int kickCount;

	/// <summary>
	/// Seconds of shake left. Update counts it down and then disables the component.
	/// </summary>
	private float ShakeCurrentDuration;

	[Space] public RumbleAsset rumbleAsset;
	public float rumbleDuration;

	#region Unity
	public void Start() {
		//Check if destroyed already
		if (saveBool != null) {
			this.isDestroyed = saveBool.Get();
		}

		//If not destroyed already.
		if (!isDestroyed)
			//Add Event delegate
			km.Event_Kicked += OnKick;

		//If already destroyed, then disable object.
		if (isDestroyed)
			DisableObject();
	}

	public float shakeDuration = .2f;
	void Update() {
		//Shake
		if (ShakeCurrentDuration > 0f) {
			ShakeUpdate();
			ShakeCurrentDuration -= Time.deltaTime;
		} else {
			//Local position reset thing
			meshTransform.localPosition = Vector3.zero;

			// Update switches itself off once the shake ends, and Shake switches it back on, so
			// the component runs only while shaking. On the first frame the duration is 0, so the
			// mesh is recentred and Update stops.
			this.enabled = false;
		}
	}
	#endregion

	#region Methods
	public void ShakeUpdate() {
		// Each frame the mesh gets a random local offset of at most 0.1 units in XY, and the
		// Vector2 conversion sets z to 0.
		meshTransform.localPosition = (Vector2.zero + UnityEngine.Random.insideUnitCircle * .1f);
	}

	public void Shake(float duration) {
		ShakeCurrentDuration = duration;
		this.enabled = true;
	}

	/// <summary>
	/// Hides the renderer and collider and disables the KickModule, so no further kicks arrive. The
	/// GameObject itself stays active.
	/// </summary>
	public void DisableObject() {
		meshRenderer.enabled = false;
		collido.enabled = false;
		km.enabled = false;
	}

	public void OnKick(NPC kicker, Vector2 position, Vector2 direction) {
		AnotherKick(kicker, position, direction);
	}

	public void AnotherKick(NPC kicker, Vector2 kickPosition, Vector2 kickDirection) {
		kickCount++;
		// With 3 meshes, kicks 1 and 2 show meshes[1] and meshes[2]. The third kick makes
		// kickCount 3, which is greater than 2, so the rock is destroyed. meshes[0] is never
		// assigned here.
		if (kickCount > meshes.Length - 1) {
			DestroyRock_Runtime(kicker);
			return;
		}

		meshFilter.sharedMesh = meshes[kickCount];

		kickParticles_Transform.position = kickPosition;
		// The particles point back against the kick direction.
		kickParticles_Transform.up = -kickDirection;
		kickParticles.Play();

		Shake(shakeDuration);
	}

	public void DestroyRock_Runtime(NPC kicker) {
		//Save its destroyed state
		this.isDestroyed = true;

		//Launch particles
		particles.Play();

		//NPC Act - Surprised
		kicker.Act(expressionEnum.surprised, .2f);

		//IF save bool... Save it
		if (saveBool != null) {
			saveBool.Set(this.isDestroyed);
		}

		//Disable object
		DisableObject();

        //SFX
        if(SFX_Destroyed != null)
        {
            GameManager.SoundSystem.PlayW_SFX(SFX_Destroyed, meshTransform.position);
        }

        //Rumble
        if (kicker == LevelSpecific.S.Piku)
        {
            // Rumble goes only to the player of LevelSpecific.S.Piku, or to the player of Niku in
            // COOP mode. Any other kicker gets no rumble.
            PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_OneShot(rumbleAsset, rumbleDuration);
        } else if(GameManager.CurrentPlayMode == PlayMode.COOP &&
            kicker == LevelSpecific.S.Niku)
        {
            PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).Vibrate_OneShot(rumbleAsset, rumbleDuration);
        }

        //Exploded particle
        particles_exploded.Play();
	}
	#endregion
}

/*
 * Drives a giant robot through scripted stages by firing hashed Animator triggers, and exposes the
 * callbacks those stages use for particles, sounds, rumble, camera shake and intro flags. The
 * trigger IDs are only filled in by SetAnimationID from Awake, so the Launch methods depend on
 * Awake having run. The corn-field methods point the shared CornEater at one field, launch it and
 * play the looping suction sound. SetCornField_NONE clears the field and stops both.
 */
using UnityEngine;

public class MountainVillage_GiantRobot : MonoBehaviour
{
	private const string TRIGGER_ARRIVAL = "arrival";

	private const string TRIGGER_BEFORELANDING = "beforelanding";

	private const string TRIGGER_LANDING = "landing";

	private const string TRIGGER_WANDER = "wander";

	private const string TRIGGER_BEFOREBOSS = "before_boss";

	private const string TRIGGER_KICKED = "kicked";

	private int ID_ARRIVAL;

	private int ID_BEFORELANDING;

	private int ID_LANDING;

	private int ID_WANDER;

	private int ID_BEFOREBOSS;

	private int ID_KICKED;

	public Animator animator;

	public ParticleSystem particles_mouth;

	public GameObject Wrapper;

	public VisibilityDetector vd_landing;

	public GameObject colliders;

	public KickModule km;

	public CornEater cornEater;

	public CornField cornField_bottom;

	public CornField cornField_top;

	public CornField cornField_topRight;

	[Space]
	public ParticleSystem particles_LandingL;

	public ParticleSystem particles_LandingR;

	[ReadOnly]
	public bool intro_hasArrived;

	[ReadOnly]
	public bool intro_hasLanded;

	public SFX_Object SFX_Landing;

	public SFX_Object SFX_BigLanding;

	public Transform pos_landingSFX;

	public LoopingAudioSource las_suckUpCorn;

	public RumbleAsset rumble_onStomp;

	private void SetAnimationID()
	{
		// Hashing once here lets every trigger call pass an int instead of hashing the name string
		// each time.
		ID_ARRIVAL = Animator.StringToHash("arrival");
		ID_BEFORELANDING = Animator.StringToHash("beforelanding");
		ID_LANDING = Animator.StringToHash("landing");
		ID_WANDER = Animator.StringToHash("wander");
		ID_BEFOREBOSS = Animator.StringToHash("before_boss");
		ID_KICKED = Animator.StringToHash("kicked");
	}

	/// <summary>
	/// Unlike Launch_Kicked, this also turns the colliders object on, which no other method in this
	/// class does.
	/// </summary>
	internal void Launch_BossWaiting()
	{
		Wrapper.SetActive(value: true);
		animator.SetTrigger(ID_BEFOREBOSS);
		colliders.SetActive(value: true);
	}

	private void Awake()
	{
		SetAnimationID();
	}

	public void Launch_Kicked()
	{
		Wrapper.SetActive(value: true);
		animator.SetTrigger(ID_KICKED);
	}

	public void LaunchParticles_Landing()
	{
		particles_LandingL.Play();
		particles_LandingR.Play();
	}

	public void Launch_Arrival()
	{
		Wrapper.SetActive(value: true);
		animator.SetTrigger(ID_ARRIVAL);
	}

	/// <summary>
	/// Leaves Wrapper untouched, unlike the other Launch methods.
	/// </summary>
	public void Launch_Landing()
	{
		animator.SetTrigger(ID_LANDING);
	}

	/// <summary>
	/// These intro flags are only ever set to true; nothing in this class clears them.
	/// </summary>
	public void Set_Arrival()
	{
		intro_hasArrived = true;
	}

	public void Set_Landing()
	{
		intro_hasLanded = true;
	}

	public void LaunchParticles()
	{
		particles_mouth.Play();
	}

	public void StopParticles()
	{
		particles_mouth.Stop();
	}

	public void LaunchBigLandingSFX()
	{
		GameManager.SoundSystem.PlayW_SFX(SFX_BigLanding, pos_landingSFX.position);
		// Only the first player gets the rumble.
		PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_onStomp, 0.65f);
	}

	public void LaunchLandingSFX()
	{
		GameManager.SoundSystem.PlayW_SFX(SFX_Landing, pos_landingSFX.position);
	}

	public void OnLanding()
	{
		// The shake is skipped while the landing detector reports the robot as not visible.
		if (vd_landing.isVisible)
		{
			LevelSpecific.S.PikuCam.Shake(0.5f, 2f);
		}
	}

	public void Launch_Wander()
	{
		Wrapper.SetActive(value: true);
		animator.SetTrigger(ID_WANDER);
	}

	public void SetCornField_Bottom()
	{
		// The field is assigned before Launch so the eater starts on the new field; the looping
		// sound is played with restart set to false.
		cornEater.cornField = cornField_bottom;
		cornEater.Launch();
		las_suckUpCorn.Play(restart: false);
	}

	public void SetCornField_Top()
	{
		cornEater.cornField = cornField_top;
		cornEater.Launch();
		las_suckUpCorn.Play(restart: false);
	}

	public void SetCornField_Right()
	{
		cornEater.cornField = cornField_topRight;
		cornEater.Launch();
		las_suckUpCorn.Play(restart: false);
	}

	public void SetCornField_NONE()
	{
		// The field is cleared as well as the eater stopped, so no field stays attached while
		// idle.
		cornEater.cornField = null;
		cornEater.Stop();
		las_suckUpCorn.Stop(withFade: false);
	}
}

/*
 * Swings a camera on two arms out toward the Piku player when they leave its trigger, and back in
 * when they return. Leaving sets ShouldShowUp and enables the component. Update then moves
 * CurrentLerp toward 1 and applies its eased value to the arm angles and to a camera rotation
 * aimed at the player. The camera also retracts when the player moves against lastDirection within
 * 8 units, which restarts ShowTimer; exits are ignored until that timer reports done.
 */
using UnityEngine;

public class WatchCamera : MonoBehaviour 
{
	public Transform Arm1;
	public Transform Arm2;
	public Transform Cam;

	public int lastDirection = 1;

	[Space]
	public Vector3 Rest_Arm1;
	public Vector3 Rest_Arm2;

	[Space]
	public Vector3 Active_Arm1;
	public Vector3 Active_Arm2;

	[Range(0, 1)]public float CurrentLerp;

	private float countdown = 10;
	private Timer ShowTimer = new Timer{duration = 7, startTime = -50};
	private Quaternion camAngle = Quaternion.identity;

	public bool ShouldShowUp;
    public SFX_Object SFX_CamAppears;

	void Start ()
	{
		ShowTimer.Start(false);
	}
	
	public void OnTriggerExit2D (Collider2D collision) 
	{
		if (!collision.IsPiku()) return;
		if (!ShowTimer.IsDone()) return;
		// lastDirection is +1 when the player is to the right of the camera and -1 when to the
		// left.
		lastDirection = (LevelSpecific.S.lastAskedPiku.bodyTransform.position.x > this.transform.position.x) ? 1 : -1;
		ShouldShowUp = true;
		this.enabled = true;
		countdown = 10;

        if (SFX_CamAppears)
        GameManager.SoundSystem.PlayW_SFX(SFX_CamAppears, this.transform.position, 1f);
	}

	public void OnTriggerEnter2D (Collider2D collision) 
	{
        if (!collision.IsPiku()) return;
        if (this.enabled && SFX_CamAppears) GameManager.SoundSystem.PlayW_SFX(SFX_CamAppears, this.transform.position, 1f);
		ShouldShowUp = false;
	}

	void Update () 
	{
		if (ShouldShowUp)
		{
			countdown -= Time.deltaTime;
			if(LevelSpecific.S.Piku.velocityDirection != lastDirection && Vector2.Distance(this.transform.position, LevelSpecific.S.Piku.bodyTransform.position) < 8)
			{
				ShouldShowUp = false;
				ShowTimer.Start(true);

                // On this retreat the sound plays only if more than 1 s has passed since the
                // camera appeared, because countdown starts at 10.
                if (countdown < 9 && SFX_CamAppears) GameManager.SoundSystem.PlayW_SFX(SFX_CamAppears, this.transform.position, 1f);
			}

			if (CurrentLerp < 1) CurrentLerp = Mathf.MoveTowards(CurrentLerp, 1, Time.deltaTime);
		}
		else 
		{
            CurrentLerp = Mathf.MoveTowards(CurrentLerp, 0, Time.deltaTime);
			// Disables itself once fully retracted, so Update stops running until the next exit.
			if(CurrentLerp <= 0) this.enabled = false;
		}

		UpdatePositions(EasingFunction.EaseInOutCubic(0, 1, CurrentLerp));
	}

	public void UpdatePositions (float lerp)
	{
		Arm1.localEulerAngles = Vector3.Lerp(Rest_Arm1, Active_Arm1, lerp);
		Arm2.localEulerAngles = Vector3.Lerp(Rest_Arm2, Active_Arm2, lerp);
		camAngle = Quaternion.LookRotation((LevelSpecific.S.Piku.bodyTransform.position - Cam.position).normalized);
		// The rotation blends from identity to facing the player by the same eased amount as the
		// arms.
		Cam.rotation = Quaternion.Lerp(Quaternion.identity, camAngle, lerp);
	}
}

/*
 * Drives a giant robot's recoil and shake through AutoJuicer. Both methods are also shown as
 * inspector buttons through Odin's Button attribute.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Lake_Boss_GiantRobot : MonoBehaviour {

    #region CONSTRUCTOR

    public Transform meshTransform;
    public AutoJuicer autoJuicer;
    public Transform projectilesOrigin;
	public Rigidbody2D rb;

    [Space]
    public Vector3 projectileAnimation_position = new Vector3(1.5f, 0f, 0f);
    public float projectileAnimation_angle = -40f;
    public float projectileAnimation_positionDuration = 0.4f;
    public float projectileAnimation_angleDuration = 0.3f;

    [Space]
    public Vector3 shake_amplitude = new Vector3(0.5f, 0.5f, 0f);
    public float shake_duration = 0.5f;

	public VisibilityDetector vd;

    [Button(ButtonSizes.Medium)]
    public void Launch_ProjectileAnimation() {
		autoJuicer.Launch_Position (projectileAnimation_position, projectileAnimation_positionDuration, AutoJuicer.EasingTypes.CUBIC_OUT);
		autoJuicer.Launch_Rotation (Vector3.forward * projectileAnimation_angle, projectileAnimation_angleDuration, AutoJuicer.EasingTypes.BACK_OUT);
    }

    [Button(ButtonSizes.Medium)]
    public void Launch_Shake() {
		// The shake uses amplitude 0.5 on x and y with none on z, and lasts shake_duration
		// seconds.
		autoJuicer.Launch_Shake (shake_amplitude, shake_duration, AutoJuicer.EasingTypes.CUBIC_OUT);
    }

    #endregion
}

/*
 * When a Piku enters the trigger, rotates a transform by the Rotation Euler offset over Duration
 * seconds with an ease-out curve and plays a sound; the spin's sign depends on which side of the
 * transform the Piku stands.
 */
using UnityEngine;
using TMPro;

public class SpinOnTrigger : MonoBehaviour
{
    public Transform TransformToSpin;
    public Vector3 Rotation;

    public float Duration;
    private float CurrentTime;

    Vector3 targetRotation;
    Vector3 startRotation;

    public SFX_Object SFX_OnSpin;

    private float CurrentSign = 1f;
    public float volumeMultiplier = 1;

    void Start()
    {
        this.enabled = false;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku())
            return;

        Spin(LevelSpecific.S.lastAskedPiku.bodyTransform.position.x > TransformToSpin.position.x ? 1 : -1);
    }

    public void Spin(int direction)
    {
        // Direction is negated, so a Piku to the right (direction 1) applies -Rotation.
        CurrentSign = -direction;

        CurrentTime = Duration;

        startRotation = TransformToSpin.localEulerAngles;
        targetRotation = startRotation + Rotation * CurrentSign;

        this.enabled = true;

        GameManager.SoundSystem.PlayW_SFX(SFX_OnSpin, TransformToSpin.position, volumeMultiplier);
    }

    private void Update()
    {
        if(CurrentTime <= 0)
        {
            // Snaps to the exact target, since the last eased step usually stops short of progress
            // 1.
            TransformToSpin.localEulerAngles = targetRotation;
            this.enabled = false;
            return;
        }

        // Progress is 1 - CurrentTime/Duration; with Duration 0.5 and 0.25 s left it is 0.5, eased
        // before the lerp.
        TransformToSpin.localEulerAngles = Vector3.Lerp(startRotation, targetRotation, EasingFunction.EaseOutCubic(0, 1, 1 - CurrentTime / Duration));

        CurrentTime -= Time.deltaTime;
    }
}

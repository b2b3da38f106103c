/*
 * Spins a saw around z, only while its VisibilityDetector reports it visible, and wraps the angle
 * past ±360 in the direction of spin. speed is added once per Update with no deltaTime, so it is
 * in degrees per frame.
 */
using UnityEngine;

public class GiantRobot_CircularSaw : MonoBehaviour
{
    public Transform SawTransform;
    public VisibilityDetector vd;
    private Vector3 CurrentRotation = Vector3.zero;
    public float speed = 20.0f;

    private void Start()
    {
        CurrentRotation = SawTransform.localEulerAngles;
        vd.Event_OnVisibilityChange += OnVisibilityChanged;
        enabled = vd.isVisible;
    }

    private void OnVisibilityChanged(bool isVisible)
    {
        enabled = isVisible;
    }

    private void Update()
    {
        CurrentRotation.z += speed;

        if (speed > 0.0f)
        {
            if (CurrentRotation.z > 360)
            {
                CurrentRotation.z -= 360;
            }
        }
        else if (speed < 0.0f)
        {
            if (CurrentRotation.z < -360)
            {
                CurrentRotation.z += 360;
            }
        }

        SawTransform.localEulerAngles = CurrentRotation;
    }
}

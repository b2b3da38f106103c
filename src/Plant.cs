/*
 * Each frame, Update eases every joint's local z rotation toward a rest angle taken from the
 * Angles curve. It uses SmoothDampAngle with one velocity per joint, kept in Velocities across
 * frames. Joints must be set before Start, which sizes Velocities to match.
 */
using UnityEngine;

/// <summary>
/// Eases a chain of plant joints back towards their resting angles
/// </summary>
public class Plant : MonoBehaviour
{
    [Header("Joints")]
    public Transform[] Joints;

    [Header("Rest")]
    public AnimationCurve Angles;
    [Range(0, 10)] public float SmoothTime;

    private float[] Velocities;

    /// <summary>
    /// Unity Start function, allocating the angular velocity of each joint
    /// </summary>
    void Start()
    {
        Velocities = new float[Joints.Length];
    }

    /// <summary>
    /// Samples the resting angle of a joint along the chain
    /// </summary>
    /// <param name="i">The index of the joint</param>
    /// <returns>The resting angle, in degrees</returns>
    private float GetRestAngleForJoint(int i)
    {
        // The curve is sampled by position along the chain, from 0 to 1; with 5 joints, joint 2
        // reads the curve at 0.5.
        return Angles.Evaluate((float)i / (Joints.Length - 1));
    }

    /// <summary>
    /// Unity Update function. Smoothly moves every joint towards its resting angle.
    /// </summary>
    void Update()
    {
        for (int jointIndex = 0; jointIndex < Joints.Length; jointIndex++)
        {
            float currentAngle = Joints[jointIndex].localEulerAngles.z;
            float restAngle = GetRestAngleForJoint(jointIndex);
            float newAngle = Mathf.SmoothDampAngle(currentAngle, restAngle, ref Velocities[jointIndex], SmoothTime);
            // Local x and y rotation are forced to 0.
            Joints[jointIndex].localEulerAngles = new Vector3(0, 0, newAngle);
        }
    }
}

/*
 * Drives a set of wheel bodies from one leading Rigidbody2D in each physics step. While the
 * Teacher is awake, every Student gets its angular velocity times SpeedMultiplier; once it sleeps,
 * the Students are stopped a single time. A cog sound plays whenever the Teacher's rotation leaves
 * a 15° window around the last click, and the window then recentres on the current angle.
 */
using UnityEngine;

public class WalkingWheel : MonoBehaviour 
{
	public Rigidbody2D Teacher;
	public Rigidbody2D[] Students;
    public SFX_Object SFX_Cog;
    public float SpeedMultiplier = 1f;

    private bool hasBeenStopped = true;

    /// <summary>
    /// Rotation window in degrees. Example: a click at 20 moves it to 5..35, so the next click
    /// comes after another 15° either way.
    /// </summary>
    private float minSound = -15f;
    private float maxSound =  15f;
    private float rotationOffset = 15f;

	void FixedUpdate ()
    {
        if (Teacher.IsSleeping())
        {
            if (!hasBeenStopped)
            {
                StopStudents();
                hasBeenStopped = true;
            }
        }
        else
        {
            hasBeenStopped = false;
            UpdateStudents();

            if (Teacher.rotation < minSound || Teacher.rotation > maxSound)
            {
                // Volume scales with spin: 37.5 °/s gives 0.5, and 75 °/s or more gives 1.
                GameManager.SoundSystem.PlayW_SFX(SFX_Cog, Teacher.position, Mathf.Clamp01(Mathf.Abs(Teacher.angularVelocity) / 75));

                minSound = Teacher.rotation - rotationOffset;
                maxSound = Teacher.rotation + rotationOffset;
            }
        }
	}

    public void UpdateStudents ()
    {
        for (int i = 0; i < Students.Length; i++)
        {
            Students[i].angularVelocity = Teacher.angularVelocity * SpeedMultiplier;
        }
    }

    public void StopStudents ()
    {
        for (int i = 0; i < Students.Length; i++)
        {
            Students[i].angularVelocity = 0;
        }
    }
}

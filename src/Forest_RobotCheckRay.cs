/*
 * Grows or shrinks a ray mesh through its scale. Open sets a mirrored full scale, shows the
 * renderer and enables Update. Update eases the scale toward full or zero each frame and turns
 * itself off on arrival; Close also hides the renderer once the scale reaches zero.
 */
using UnityEngine;

public class Forest_RobotCheckRay : MonoBehaviour
{
    public MeshRenderer meshRendo;
    public Transform selfTransform;

    private bool shouldOpen;
    private Vector3 FullScale = Vector3.one;
    private Vector3 NoScale = Vector3.zero, CurrentScale = Vector3.zero;

    private void Update()
    {
        if (shouldOpen)
        {
            // Closes 15 × deltaTime of the remaining gap each frame; once ApproximateVector2
            // reports it within 0.05, the scale snaps to the target and Update stops.
            CurrentScale = Vector3.Lerp(CurrentScale, FullScale, Time.deltaTime * 15.0f);

            if (MathHelpers.ApproximateVector2(CurrentScale, FullScale, 0.05f))
            {
                CurrentScale = FullScale;
                enabled = false;
            }
        }
        else
        {
            CurrentScale = Vector3.Lerp(CurrentScale, NoScale, Time.deltaTime * 15.0f);

            if (MathHelpers.ApproximateVector2(CurrentScale, NoScale, 0.05f))
            {
                CurrentScale = NoScale;
                meshRendo.enabled = false;
                enabled = false;
            }
        }

        selfTransform.localScale = CurrentScale;
    }

    public void Open(int targetDirection)
    {
        // Only the sign of targetDirection mirrors x: -3 gives -1, and 0 gives +1 because
        // Mathf.Sign treats 0 as positive.
        FullScale.x = Mathf.Sign(targetDirection) * Mathf.Abs(FullScale.x);

        shouldOpen = true;
        meshRendo.enabled = true;
        enabled = true;
    }

    public void Close()
    {
        shouldOpen = false;
        enabled = true;
    }
}

/*
 * Rotates a Rigidbody2D by 90 degrees per button press, eased over duration seconds in physics
 * steps. SpinDirection sets the sign of the turn, and RotationIndex counts the spins. The main
 * button and every additional button start the spin. All of them are disabled while it runs. If
 * ShouldResetButton is set, any SingleUseButton among them is reset afterwards.
 */
using System.Collections;
using UnityEngine;

public class SpinningRoom : ActivableByButton
{
    public Rigidbody2D rb;

    [ReadOnly]
    public int RotationIndex;
    public int SpinDirection = 1;
    public bool ShouldResetButton = true;

    public float duration = 4f;

    private void Start()
    {
        this.button.Event_ON += Spin;

        if (additionalButtons.Length > 0)
        {
            for (int i = 0; i < additionalButtons.Length; i++)
            {
                additionalButtons[i].Event_ON += Spin;
            }
        }
    }

    public void Spin(bool instant = false)
    {
        StartCoroutine(_Spin());
    }

    IEnumerator _Spin()
    {
        // Disabling the buttons stops another press from starting an overlapping spin.
        EnableButtons(false);
        RotationIndex++;
        // The cast drops the fraction. A start of 89.7 with SpinDirection 1 targets 179.
        int rotationOnStart = (int)rb.rotation;
        int desiredRotation = rotationOnStart + (90 * SpinDirection);

        // Each iteration waits one physics step. With duration 4 and a 0.02 step, the spin takes
        // 200 steps.
        for (float i = 0; i < duration; i += Time.fixedDeltaTime)
        {
            rb.rotation = Mathf.Lerp(rotationOnStart, desiredRotation, EasingFunction.EaseInOutQuad(0, 1f, i / duration));
            yield return new WaitForFixedUpdate();
        }
        // The loop stops just before the end of the curve, so the rotation is snapped to the exact
        // target.
        rb.rotation = desiredRotation;

        if (ShouldResetButton)
        {
            // Only buttons that are SingleUseButton get reset. Other button types are left as they
            // are.
            if (button is SingleUseButton)
            {
                ((SingleUseButton)button).Reset();
            }

            for (int i = 0; i < additionalButtons.Length; i++)
            {
                if (additionalButtons[i] is SingleUseButton)
                {
                    ((SingleUseButton)additionalButtons[i]).Reset();
                }
            }
        }

        EnableButtons(true);
    }

    public void EnableButtons(bool state)
    {
        this.button.canBeActivated = state;
        for (int i = 0; i < additionalButtons.Length; i++)
        {
            additionalButtons[i].canBeActivated = state;
        }
    }

    [ExposeInEditor(RuntimeOnly = false)]
    void RecalculateCenter()
    {
        // Moves every direct child so that the combined bounds of all child renderers are centred
        // on this transform in x and y. There must be at least one renderer. Converting to Vector2
        // leaves z unchanged.
        var renderers = GetComponentsInChildren<Renderer>();
        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        Vector2 center = bounds.center;
        Vector2 selfPos = this.transform.position;
        Vector2 moveThem = selfPos - center;
        foreach (Transform trans in this.transform)
        {
            trans.position += (Vector3)moveThem;

        }
    }

}

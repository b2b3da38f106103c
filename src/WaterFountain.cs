/*
 * Raises and lowers a fountain column by scaling selfTransform on y between 0 and maxHeight,
 * driven by the on and off events of the button inherited from ActivableByButton. Ascend and
 * Descend flip shouldAscend and start a coroutine that steps the scale once per physics step. A
 * running coroutine ends as soon as shouldAscend changes, and the one that completes snaps the
 * column to its end position. StartUp swaps which button event raises the column.
 */
using System;
using System.Collections;
using UnityEngine;

public class WaterFountain : ActivableByButton
{
    public ParticleSystem particles;

    public Transform selfTransform;

    public float maxHeight = 10F;
    public float speed = 5F;
    public bool StartUp;
    public bool shouldAscend;

    void Start()
    {
        // A fountain without a button has nothing to drive it, so setup fails loudly instead.
        if (button == null) { throw new System.Exception("No button defined for <b>" + name + "</b>"); }

        if (!StartUp)
        {
            shouldAscend = false;
            button.Event_ON += Ascend;
            button.Event_OFF += Descend;
        }
        else
        {
            particles.Play();
            shouldAscend = true;
            // When starting raised the mapping is inverted: the on event lowers the column and the
            // off event raises it.
            button.Event_ON += Descend;
            button.Event_OFF += Ascend;
        }
    }

    /// <summary>
    /// Editor action that toggles StartUp and snaps the scale to match, so the scene shows the
    /// chosen starting pose.
    /// </summary>
    [ExposeInEditor(RuntimeOnly = false)]
    public void InverseStartPosition()
    {
        if (StartUp)
        {
            StartUp = false;
            SetDownPosition(true);
        }
        else
        {
            StartUp = true;
            SetUpPosition(true);
        }
    }

    public void SetUpPosition(bool InEditor = false)
    {
        // Keeps the current x scale and forces z to 1.
        selfTransform.localScale = new Vector3(selfTransform.localScale.x, maxHeight, 1);
    }

    public void SetDownPosition(bool InEditor = false)
    {
        selfTransform.localScale = new Vector3(selfTransform.localScale.x, 0F, 1);
        particles.Stop();
    }

    IEnumerator _Ascend()
    {
        particles.Play();
        bool inPosition = false;
        while (shouldAscend && !inPosition)
        {
            if (maxHeight - selfTransform.localScale.y > 0.1F)
            {
                // Steps by speed times the fixed delta, clamped so it never passes maxHeight; for
                // example, speed 5 with a 0.02 s step grows 0.1 per step, about 2 seconds from 0
                // to 10.
                selfTransform.localScale += Vector3.up * Mathf.Clamp(speed * Time.fixedDeltaTime, 0F, maxHeight - selfTransform.localScale.y);
            }
            else
            {
                inPosition = true;
            }
            yield return new WaitForFixedUpdate();
        }

        if (shouldAscend)
        {
            SetUpPosition();
        }
    }

    IEnumerator _Descend()
    {
        bool inPosition = false;
        while (!shouldAscend && !inPosition)
        {
            // Once below 0.1 the loop ends, and SetDownPosition snaps the scale to exactly 0 and
            // stops the particles.
            if (selfTransform.localScale.y > 0.1F)
            {
                selfTransform.localScale -= Vector3.up * Mathf.Clamp(speed * Time.fixedDeltaTime, 0F, float.PositiveInfinity);
            }
            else
            {
                inPosition = true;
            }
            yield return new WaitForFixedUpdate();
        }

        if (!shouldAscend)
        {
            SetDownPosition();
        }
    }

    public void Ascend(bool instant = false)
    {
        if (!shouldAscend)
        {
            shouldAscend = true;
            StartCoroutine(_Ascend());
        }
    }

    public void Descend(bool instant = false)
    {
        if (shouldAscend)
        {
            shouldAscend = false;
            StartCoroutine(_Descend());
        }
    }
}

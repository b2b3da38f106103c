/*
 * Moves a button-driven lift platform between its base (selfTransform) and a point maxHeight along
 * selfTransform.up. The button's ON and OFF events start an ascent or a descent coroutine. Both
 * coroutines share the shouldAscend flag: each keeps driving the Rigidbody2D's velocity every
 * physics step only while the flag still matches its own direction. Reversing direction therefore
 * ends the running coroutine on its next step. On arrival the platform is snapped to the exact end
 * point, and the screen material shows up, down or no arrow.
 */
using System.Collections;

using UnityEngine;


[SelectionBase]
public class Elevator : ActivableByButton
{
    [AutoFind(typeof(Rigidbody2D), false)]
    public Rigidbody2D platformRB;
    public bool cooldown;
    public Transform selfTransform;

    [Space] public Material upArrow;

    public Material downArrow;
    public Material noArrow;

    public Renderer screenRenderer;

    [Space]

    public bool alwaysScan;

    bool shouldAscend;

    [ReadOnly] public bool StartUp;


    public float maxSpeed = 5f;
    public float maxHeight = 10;

    private void Start()
    {
        if (button == null) throw new System.Exception("No button defined for <b>" + name + "</b>");

        // shouldAscend is set to match the starting position, so that the first event in the
        // opposite direction passes the guard in Ascend or Descend. For a lift that starts up, the
        // event mapping is swapped, so pressing the button sends it down.
        if (!StartUp)
        {
            shouldAscend = false; button.Event_ON += Ascend; button.Event_OFF += Descend;
        }
        else
        {
            shouldAscend = true; button.Event_ON += Descend; button.Event_OFF += Ascend;
        }
    }

    /// <summary>
    /// Flips the start position while editing and moves the platform there at once. This keeps
    /// StartUp and the platform's placement in agreement.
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

    IEnumerator _Ascend()
    {
        bool inPosition = false;
        while (shouldAscend && !inPosition)
        {
            // The gap to the top point is scaled by 30, and each axis is clamped to maxSpeed. For
            // example, a gap of 2 units gives 60, which is clamped to 5. Only the magnitude is
            // kept, and it is always applied along selfTransform.up.
            Vector2 veloDif = (Vector2)(selfTransform.position + selfTransform.up * maxHeight - (Vector3)platformRB.position) * 30;
            veloDif.x = Mathf.Clamp(veloDif.x, -maxSpeed, maxSpeed);
            veloDif.y = Mathf.Clamp(veloDif.y, -maxSpeed, maxSpeed);
            // The loop stops once the scaled gap drops under 0.1, which means within about 0.0033
            // units of the target.
            if (veloDif.magnitude > 0.1f)
            {
                Vector2 m = (Vector2)(selfTransform.up * veloDif.magnitude);
                platformRB.velocity = m;
            }
            else
            {
                inPosition = true;
            }
            yield return new WaitForFixedUpdate();
        }

        // The snap only happens if no descent was requested meanwhile; otherwise the new coroutine
        // owns the platform.
        if (shouldAscend) SetUpPosition();
    }

    IEnumerator _Descend()
    {
        bool inPosition = false;
        while (!shouldAscend && !inPosition)
        {
            // Same speed rule as the ascent, measured to the base, with the velocity always
            // pointing along -up.
            Vector2 veloDif = ((Vector2)selfTransform.position - platformRB.position) * 30;
            veloDif.x = Mathf.Clamp(veloDif.x, -maxSpeed, maxSpeed);
            veloDif.y = Mathf.Clamp(veloDif.y, -maxSpeed, maxSpeed);
            if (veloDif.magnitude > 0.1f)
            {
                Vector2 m = (Vector2)(-selfTransform.up * veloDif.magnitude);
                platformRB.velocity = m;
            }
            else
            {
                inPosition = true;
            }
            yield return new WaitForFixedUpdate();
        }

        if (!shouldAscend) SetDownPosition();
    }

    public void SetUpPosition(bool InEditor = false)
    {
        platformRB.velocity = Vector3.zero;
        // In edit mode the Transform is written directly. At runtime the Rigidbody2D position is
        // set instead, so the physics side takes the move.
        if (InEditor)
        {
            platformRB.transform.position = selfTransform.position + selfTransform.up * maxHeight;
        }
        else
        {
            platformRB.position = selfTransform.position + selfTransform.up * maxHeight;
        }

        screenRenderer.sharedMaterial = noArrow;
    }

    public void SetDownPosition(bool InEditor = false)
    {
        platformRB.velocity = Vector3.zero;
        if (InEditor)
        {
            platformRB.transform.position = selfTransform.position;
        }
        else
        {
            platformRB.position = selfTransform.position;
        }

        screenRenderer.sharedMaterial = noArrow;
    }

    public void Ascend(bool instant = false)
    {
        // The guard makes repeated ON events harmless: a new coroutine only starts when the
        // direction actually changes.
        if (!shouldAscend)
        {
            shouldAscend = true;
            screenRenderer.sharedMaterial = upArrow;
            StartCoroutine(_Ascend());
        }
    }

    public void Descend(bool instant = false)
    {
        if (shouldAscend)
        {
            shouldAscend = false;
            screenRenderer.sharedMaterial = downArrow;
            StartCoroutine(_Descend());
        }
    }

    public override void GizmosUpdate()
    {
        base.GizmosUpdate();
        if (selfTransform != null)
        {
            Gizmos.color = Color.white;
            // Draws a 4-unit-wide white line marking the top stop, at maxHeight above the base.
            Gizmos.DrawLine(selfTransform.position - selfTransform.right * 2 + selfTransform.up * maxHeight,
                selfTransform.position + selfTransform.right * 2 + selfTransform.up * maxHeight);
        }
    }
}

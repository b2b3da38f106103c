/*
 * A platform that rises to maxHeight along selfTransform.up and comes back down when its button
 * changes state. Start requires a button and wires Event_ON to raise and Event_OFF to lower the
 * platform, or the reverse when StartUp is set. Ascend and Descend flip shouldAscend and start a
 * coroutine. Each physics step, that coroutine drives platformRB's velocity toward the target and
 * scales belowPart to half the distance travelled, then snaps the platform into its end position.
 * A running coroutine exits once shouldAscend changes, so an opposite move takes over, and
 * SafetyCollider is on while the platform moves.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[SelectionBase]
public class ButtonElevator : ActivableByButton
{
    public float maxSpeed = 5f;
    public float maxHeight = 10f;

    public Transform belowPart;
    public Rigidbody2D platformRB;
    /// <summary>
    /// The current direction, read by both coroutines. Start sets it to match StartUp, so the first
    /// button event moves the platform the other way.
    /// </summary>
    private bool shouldAscend;

    public Renderer littlePlatformRend;
    public Renderer belowPlatformRend;

    public Material littlePlatformMat;
    public Material belowPlatformMat;

    public Transform selfTransform;

    /// <summary>
    /// Toggled in the editor by InverseStartPosition, which also moves the platform to the matching
    /// end.
    /// </summary>
    [ReadOnly]
    public bool StartUp;
    public CircleCollider2D SafetyCollider;

    #region Methods
    void Start()
    {
        //If button is null, throw exception!
        if (button == null)
            throw new System.Exception("No button defined for <b>" + name + "</b>");

        // Without StartUp the platform begins down, so ON raises it. With StartUp the mapping is
        // reversed.
        if (!StartUp)
        {
            shouldAscend = false;
            button.Event_ON += Ascend;
            button.Event_OFF += Descend;
        }
        else
        {
            shouldAscend = true;
            button.Event_ON += Descend;
            button.Event_OFF += Ascend;
        }

        littlePlatformRend.sharedMaterial = littlePlatformMat;

        belowPlatformRend.sharedMaterial = belowPlatformMat;
    }

    [ExposeInEditorAttribute(RuntimeOnly = false), Sirenix.OdinInspector.Button(ButtonSizes.Medium)]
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
        if (SafetyCollider)
            SafetyCollider.enabled = true;
        
        bool inPosition = false;
        while (shouldAscend && !inPosition)
        {
            //Compute difference
            Vector2 veloDif = ((Vector2)(selfTransform.position + selfTransform.up * maxHeight - (Vector3)platformRB.position)) * 30;

            //Clamp velocity
            veloDif.x = Mathf.Clamp(veloDif.x, -maxSpeed, maxSpeed);
            veloDif.y = Mathf.Clamp(veloDif.y, -maxSpeed, maxSpeed);

            //Apply velocity
            if (veloDif.magnitude > .1f)
                platformRB.velocity = (selfTransform.up * veloDif.magnitude);
            else
                inPosition = true;

            //Size below parts
            Vector2 difference = platformRB.position - (Vector2)selfTransform.position;
            // The y scale is half the distance from the base. At maxHeight 10 the top value is 5,
            // which matches SetUpPosition.
            belowPart.localScale = new Vector3(belowPart.localScale.x, difference.magnitude / 2f, 1f);
            yield return new WaitForFixedUpdate();
        }

        // If Descend flipped shouldAscend meanwhile, the snap and the collider switch-off are left
        // to _Descend.
        if (shouldAscend)
        {
            SetUpPosition();
        
            if (SafetyCollider)
                SafetyCollider.enabled = false;
        }
    }

    IEnumerator _Descend()
    {
        bool inPosition = false;

        if (SafetyCollider)
            SafetyCollider.enabled = true;

        while (!shouldAscend && !inPosition)
        {
            //Compute difference
            Vector2 veloDif = ((Vector2)selfTransform.position - platformRB.position) * 30;

            //Clamp velocity
            veloDif.x = Mathf.Clamp(veloDif.x, -maxSpeed, maxSpeed);
            veloDif.y = Mathf.Clamp(veloDif.y, -maxSpeed, maxSpeed);

            //Apply velocity
            if (veloDif.magnitude > .1f)
                platformRB.velocity =  -selfTransform.up * veloDif.magnitude;
            else
                inPosition = true;

            //Size below parts
            Vector2 difference = platformRB.position - (Vector2)selfTransform.position;
            belowPart.localScale = new Vector3(belowPart.localScale.x, difference.magnitude / 2f, 1f);

            yield return new WaitForFixedUpdate();
        }

        // The snap is skipped when an Ascend call has taken over.
        if (!shouldAscend)
        {
            SetDownPosition();
            
            if (SafetyCollider)
                SafetyCollider.enabled = false;
        }
    }

    public void SetUpPosition(bool InEditor = false)
    {
        //We need to set the velocity at Zero, in order for the platform to not launch the player in the future
        platformRB.velocity = Vector3.zero;

        // Editor calls move the Transform directly. At runtime the Rigidbody2D position is set
        // instead.
        if (InEditor)
            platformRB.transform.position = selfTransform.position + selfTransform.up * maxHeight;
        else
            platformRB.position = (selfTransform.position + selfTransform.up * maxHeight);

        float height = maxHeight;
        belowPart.localScale = new Vector3(belowPart.localScale.x, height / 2, 1f);
    }

    public void SetDownPosition(bool InEditor = false)
    {
        //We need to set the velocity at Zero, in order for the platform to not launch the player in the future
        platformRB.velocity = Vector3.zero;

        if (InEditor)
            platformRB.transform.position = selfTransform.position;
        else
            platformRB.position = (selfTransform.position);

        // A y scale of 0 collapses belowPart while the platform is down.
        belowPart.localScale = new Vector3(belowPart.localScale.x, 0f, 1f);
    }

    public void Ascend(bool instant = false)
    {
        // Calls made while the platform is already ascending are ignored, so repeated ON events
        // don't start extra coroutines. The instant argument is not read.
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

    public override void GizmosUpdate()
    {
        base.GizmosUpdate();

        if (selfTransform != null)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawLine(selfTransform.position - selfTransform.right * belowPart.localScale.x + selfTransform.up * (maxHeight + .2f), selfTransform.position + selfTransform.right * belowPart.localScale.x + selfTransform.up * (maxHeight + .2f));
        }
    }
    #endregion
}

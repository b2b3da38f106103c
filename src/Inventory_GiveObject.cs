/*
 * Animates an inventory item's mesh in two ways. _GiveObject pops the item up and throws it to an
 * end position. TryFor shows the item rising above the player, pausing, then turning into a
 * shaking question mark. Both use the same transform, mesh and materials. While isTrying is set,
 * Update runs the try sequence as a three-step state machine. While a give is running, Update
 * leaves the object alone. Once neither is active, Update clears the mesh and materials and
 * disables the component.
 */
using UnityEngine;
using System.Collections;
using Sirenix.OdinInspector;

public class Inventory_GiveObject : MonoBehaviour
{
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    public Inventory_Object DebugObj;

    public Transform selfTransform;
    /// <summary>
    /// Z scale stays 1 so that only x and y grow and shrink.
    /// </summary>
    private Vector3 CurrentScale = new Vector3(0, 0, 1);
    private Vector3 CurrentPosition;

    [Space]
    public Mesh interrogationMesh;
    public Material interrogationMat;


    public bool isTrying;
    private float Try_CurrentTime;
    public float TryDuration_Obj = 1f, TryDuration_Pause = .5f, TryDuration_Interrogation = 1f;
    public float Try_MaxOffset = 2f;
    private Vector3 Try_CurrentOffset = new Vector3(0, 0, -5);
    private float Try_CurrentRotation = 0;

    private bool isGivingObject;

    public enum TryAnimEnum { OBJECT, PAUSE, INTERROGATION }
    private TryAnimEnum TryAnim_Status;

    [Space]
    public Inventory_Object DebugObject;

    private Material[] NullMat = new Material[0];

    /// <summary>
    /// Coroutine; isGivingObject makes Update leave the transform alone while it runs, and the
    /// object keeps its own z depth.
    /// </summary>
    public IEnumerator _GiveObject(Inventory_Object obj, Vector3 startPosition, Vector3 endPosition)
    {
        isGivingObject = true;

        SetupObject(obj);

        CurrentPosition = selfTransform.position;
        // Both endpoints take the object's current z, so only x and y move.
        startPosition.z = endPosition.z = CurrentPosition.z;
        CurrentScale = new Vector3(0, 0, 1);
        CurrentPosition.x = startPosition.x;
        CurrentPosition.y = startPosition.y;
        selfTransform.localScale = CurrentScale;

        //Grossissement
        for (float i = 0; i <= .5f; i += Time.deltaTime)
        {
            // Over about 0.5 s the item rises 1 unit and grows to full size, both on the same
            // ease-out curve.
            CurrentPosition = Vector3.Lerp(startPosition, startPosition + Vector3.up * 1f, EasingFunction.EaseOutQuad(0f, 1f, i / .5f));
            CurrentScale.x = CurrentScale.y = Mathf.Lerp(0f, 1f, EasingFunction.EaseOutQuad(0f, 1f, i / .5f));
            selfTransform.position = CurrentPosition;
            selfTransform.localScale = CurrentScale;
            yield return null;
        }
        var pos2 = CurrentPosition = startPosition + Vector3.up;
        CurrentScale = Vector3.one;
        selfTransform.position = CurrentPosition;
        selfTransform.localScale = CurrentScale;

        //Lancer
        yield return Yields.WaitForASemiSec;
        // Over about 1 s the item travels from the raised point to the end position; the back ease
        // pulls it slightly backward before it speeds up.
        for (float i = 0; i <= 1f; i += Time.deltaTime)
        {
            CurrentPosition = Vector3.Lerp(pos2, endPosition, EasingFunction.EaseInBack(0f, 1f, i / 1f));
            selfTransform.position = CurrentPosition;
            yield return null;
        }

        ScreenEffects.S.LaunchSmallPuff(CurrentPosition);

        //Detruire
        CurrentScale.x = CurrentScale.y = 0;
        selfTransform.localScale = CurrentScale;
        yield return null;

        // If the component is enabled and no try is running, the next Update clears the mesh and
        // disables it.
        isGivingObject = false;
    }

    private void SetupObject(Inventory_Object obj)
    {
        meshFilter.sharedMesh = obj.Mesh;
        meshRenderer.sharedMaterials = obj.Materials;
    }

    /// <summary>
    /// Null does nothing; any other item restarts the sequence from OBJECT, even if one is already
    /// running.
    /// </summary>
    public void TryFor(Inventory_Object obj)
    {
        if (obj == null)
            return;

        SetupObject(obj);

        CurrentScale = Vector3.zero;
        Try_CurrentOffset.y = 0;

        CurrentPosition.x = LevelSpecific.S.Piku.bodyBounds.center.x;
        CurrentPosition.y = LevelSpecific.S.Piku.bodyBounds.center.y + Try_CurrentOffset.y;
        // Fixed depth of -5; every step recomputes x and y from the player's body centre plus the
        // current rise, so the item follows the player.
        CurrentPosition.z = -5;
        Try_CurrentRotation = 0;

        selfTransform.position = CurrentPosition;
        selfTransform.localScale = CurrentScale;
        selfTransform.localEulerAngles = Vector3.forward * Try_CurrentRotation;

        Try_CurrentTime = 0;
        isTrying = true;
        TryAnim_Status = TryAnimEnum.OBJECT;

        enabled = true;
    }

    public void Update()
    {
        if (isTrying || isGivingObject)
        {
            if (!isGivingObject)
            {
                switch (TryAnim_Status)
                {
                    case TryAnimEnum.OBJECT:
                        // Rise progress; once it reaches 1 the values snap to their ends and the
                        // state moves to PAUSE with the timer reset.
                        float timeAlpha = Try_CurrentTime / TryDuration_Obj;
                        if (timeAlpha < 1)
                        {
                            Try_CurrentOffset.y = Mathf.Lerp(0, Try_MaxOffset, EasingFunction.EaseOutQuart(0, 1, timeAlpha));
                            CurrentScale = Vector3.Lerp(Vector3.zero, Vector3.one, EasingFunction.EaseOutQuart(0, 1, timeAlpha));

                            CurrentPosition.x = LevelSpecific.S.Piku.bodyBounds.center.x;
                            CurrentPosition.y = LevelSpecific.S.Piku.bodyBounds.center.y + Try_CurrentOffset.y;
                            CurrentPosition.z = -5;

                            Try_CurrentTime += Time.deltaTime;
                        }
                        else
                        {
                            CurrentScale = Vector3.one;
                            Try_CurrentOffset.y = Try_MaxOffset;

                            CurrentPosition.x = LevelSpecific.S.Piku.bodyBounds.center.x;
                            CurrentPosition.y = LevelSpecific.S.Piku.bodyBounds.center.y + Try_CurrentOffset.y;
                            CurrentPosition.z = -5;

                            Try_CurrentTime = 0;
                            TryAnim_Status = TryAnimEnum.PAUSE;
                        }
                        break;

                    case TryAnimEnum.PAUSE:

                        CurrentPosition.x = LevelSpecific.S.Piku.bodyBounds.center.x;
                        CurrentPosition.y = LevelSpecific.S.Piku.bodyBounds.center.y + Try_CurrentOffset.y;
                        CurrentPosition.z = -5;

                        Try_CurrentTime += Time.deltaTime;

                        // After the pause the item is swapped for the question mark;
                        // sharedMaterial replaces all of the item's materials with that one.
                        if (Try_CurrentTime >= TryDuration_Pause)
                        {
                            TryAnim_Status = TryAnimEnum.INTERROGATION;
                            meshFilter.sharedMesh = interrogationMesh;
                            meshRenderer.sharedMaterial = interrogationMat;
                            Try_CurrentTime = 0;
                        }

                        break;

                    case TryAnimEnum.INTERROGATION:

                        timeAlpha = Try_CurrentTime / TryDuration_Interrogation;
                        // Using <= lets one more frame run at progress exactly 1 before the
                        // sequence ends.
                        if (timeAlpha <= 1)
                        {
                            CurrentPosition.x = LevelSpecific.S.Piku.bodyBounds.center.x;
                            CurrentPosition.y = LevelSpecific.S.Piku.bodyBounds.center.y + Try_CurrentOffset.y;
                            CurrentPosition.z = -5;

                            // Sine wobble at 20 radians per second with a 25 degree amplitude that
                            // shrinks to 0 as the ease approaches 1.
                            Try_CurrentRotation = Mathf.Sin(Try_CurrentTime * 20) * 25 * (1 - EasingFunction.EaseOutQuart(0f, 1f, timeAlpha));

                            Try_CurrentTime += Time.deltaTime;
                        }
                        else
                        {
                            // The next Update reaches the else branch below, which clears the mesh
                            // and disables the component.
                            isTrying = false;
                        }

                        break;
                }

                selfTransform.position = CurrentPosition;
                selfTransform.localScale = CurrentScale;
                selfTransform.localEulerAngles = Vector3.forward * Try_CurrentRotation;
            }
        }
        else
        {
            // A null mesh and an empty material array leave nothing drawn until the next TryFor or
            // _GiveObject.
            meshFilter.sharedMesh = null;
            meshRenderer.sharedMaterials = NullMat;
            enabled = false;
        }
    }

    /// <summary>
    /// Odin Inspector button that runs TryFor with DebugObject.
    /// </summary>
    [Button(ButtonSizes.Small)]
    public void DebugTry()
    {
        TryFor(DebugObject);
    }
}

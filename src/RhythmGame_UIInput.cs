/*
 * Drives one pooled beat marker on the rhythm strip. The manager sets its sprite, beat index and x
 * position and flags it as missed. A miss or a shake starts a short, fading wobble or jitter on
 * the inner image. The component enables itself while those effects run and disables itself once
 * neither is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class RhythmGame_UIInput : MonoBehaviour
{
    public bool isActive;
    public int beatIndex;

    public bool missed;

    /// <summary>
    /// Anchored position cached in Start; MoveOnX changes only x, so y keeps its starting value.
    /// </summary>
    Vector2 CurrentPosition = Vector2.zero;
    Vector3 CurrentScale = Vector2.zero;
    Vector3 DesiredScale = Vector3.one;

    float rotationInfluence = 1.0f;
    float rotation_duration = 1.0f;
    float maxRotation = 25f;
    float rotation_CurrentTime = 0.0f;

    float positionInfluence = 1.0f;
    float position_duration = 0.5f;
    float maxPosition = 10f;
    float position_CurrentTime = 0.0f;

    bool isRotating = false;
    bool isShaking = false;

    [Space]
    public RectTransform selfRect;
    public RectTransform imgRect;
    public Image img;

    private void Start()
    {
        CurrentPosition = selfRect.anchoredPosition;
    }

    public void SetSprite(Sprite sprite)
    {
        img.sprite = sprite;
    }

    public void MoveOnX(float newPosition)
    {
        CurrentPosition.x = newPosition;
        selfRect.anchoredPosition = CurrentPosition;
    }

    public void SetAsMissed(Sprite sprite)
    {
        missed = true;
        SetSprite(sprite);
        PunchRotation();
    }

    public void PunchRotation()
    {
        rotation_CurrentTime = 0.0f;
        isRotating = true;
        enabled = true;
    }

    public void PunchPosition()
    {
        position_CurrentTime = 0.0f;
        isShaking = true;
        enabled = true;
    }

    /// <summary>
    /// Stops only the wobble; the component stays enabled while a shake is still running.
    /// </summary>
    public void ResetRotation()
    {
        imgRect.localEulerAngles = Vector3.zero;

        if (isRotating)
            isRotating = false;

        if (!isShaking)
            enabled = false;
    }

    public void ResetPosition()
    {
        imgRect.anchoredPosition = Vector3.zero;

        if (isShaking)
            isShaking = false;

        if (!isRotating)
            enabled = false;
    }

    /// <summary>
    /// The wobble angle is sin(t × 20) × 25°, fading linearly to zero over 1 s; the shake offsets
    /// the image by a random point of up to 10 units, fading over 0.5 s. Each effect runs one last
    /// frame at influence 1, which leaves a zero angle or offset.
    /// </summary>
    public void Update()
    {
        if(isRotating)
        {
            rotationInfluence = rotation_CurrentTime / rotation_duration;

            if(rotationInfluence >= 1.0f)
            {
                rotationInfluence = 1.0f;
                isRotating = false;
            }
            else
            {
                rotation_CurrentTime += Time.deltaTime;
            }

            imgRect.localEulerAngles = Vector3.forward * (Mathf.Sin(rotation_CurrentTime * 20.0f) * maxRotation) * (1.0f - rotationInfluence);
        }

        if (isShaking)
        {
            positionInfluence = position_CurrentTime / position_duration;

            if (positionInfluence >= 1.0f)
            {
                positionInfluence = 1.0f;
                isShaking = false;
            }
            else
            {
                position_CurrentTime += Time.deltaTime;
            }

            imgRect.anchoredPosition = Random.insideUnitCircle * maxPosition * (1.0f - positionInfluence);
        }

        if(!isShaking && !isRotating)
        {
            enabled = false;
        }
    }
}

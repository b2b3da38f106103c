/*
 * Animates a large talking character. Dialogue events start and stop the mouth babble and a short
 * shake, visibility switches a sine hover on and off, and MoveTo and Teleport move its rigidbody.
 * Update runs the hover and the shake and turns the component off when it is not speaking, moving,
 * visible or shaking; each entry point enables it again. FixedUpdate glides the body toward a
 * target and ends the move on arrival, on overshoot, or when off screen, where it jumps straight
 * there.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class GiantToast : MonoBehaviour
{
    bool isSpeaking;
    public dialogueModule dm;
    float SpeakTime;
    public float Speak_Interval;
    public MeshFilter MeshFilt_Mouth;
    public Mesh Mesh_MouthOpen, Mesh_MouthClosed;
    bool Speak_MouthIsOpen;

    public VisibilityDetector vd;
    public Transform bodyTransform;
    public Rigidbody2D bodyRb;

    public float hoverSpeed = 5f;
    public float hoverHeight = 1f;
    private Vector2 CurrentVelocity = Vector2.zero;
    private float maxSpeed = 7f;

    public NewFace face;
    private bool isHovering;

    float Shake_CurrentTime;
    float Shake_Duration = 0.5f;
    float Shake_MaxOffset = 0.3f;
    bool isShaking;

    private bool isMoving;
    private Vector2 targetPosition;
    private Vector2 targetDirection;

    void Start()
    {
        dm.Event_SpeechStart += StartSpeaking;
        dm.Event_SpeechEnd += StopSpeaking;
        vd.Event_OnVisibilityChange += OnVisibilityChanged;
    }

    [Button(ButtonSizes.Small)]
    private void StopSpeaking()
    {
        isSpeaking = false;

        face.mouth.Close();
    }

    [Button(ButtonSizes.Small)]
    private void StartSpeaking()
    {
        isSpeaking = true;
        Shake();
        enabled = true;

        face.mouth.Babble();
    }

    private void OnVisibilityChanged(bool isVisible)
    {
        isHovering = isVisible;
        enabled = true;
    }

    void Update()
    {
        #region Static Animations
        if (isHovering)
        {
            // The hover sets localPosition outright each frame, so the shake offsets added later
            // in the same frame sit on top of it.
            bodyTransform.localPosition = Vector3.up * Mathf.Sin(Time.time * hoverSpeed) * hoverHeight;
        }

        if (isShaking)
        {
            UpdateShake();
        }
        #endregion

        if (!isSpeaking && !isMoving && !vd.isVisible && !isShaking)
        {
            enabled = false;
        }
    }

    public void OpenMouth()
    {
        face.mouth.Open();
    }

    public void CloseMouth()
    {
        face.mouth.Close();
    }

    private void UpdateShake()
    {
        // Shake strength falls linearly from 0.3 to 0 over 0.5 s; at 0.25 s, for example, each
        // axis gets a random offset within ±0.15.
        float shakeLerp = Shake_CurrentTime / Shake_Duration;
        if (shakeLerp >= 1.0f)
        {
            shakeLerp = 1.0f;
            isShaking = false;
        }
        else
        {
            Shake_CurrentTime += Time.deltaTime;
        }
        bodyTransform.localPosition += Vector3.up * Random.Range(-Shake_MaxOffset, Shake_MaxOffset) * (1f - shakeLerp);
        bodyTransform.localPosition += Vector3.right * Random.Range(-Shake_MaxOffset, Shake_MaxOffset) * (1f - shakeLerp);
    }

    public void Shake()
    {
        Shake_CurrentTime = 0.0f;
        isShaking = true;
        enabled = true;
    }

    void FixedUpdate()
    {
        if (isMoving)
        {
            // Off screen, the move is completed at once by teleport instead of being animated.
            if (!vd.isVisible)
            {
                Teleport(targetPosition);
                StopMoving();
                return;
            }

            // The dot product of the remaining gap with the starting direction drops to zero or
            // below once the body reaches or passes the target, and the body is then snapped onto
            // it.
            if (Vector2.Dot(targetPosition - bodyRb.position, targetDirection) <= 0f)
            {
                bodyRb.position = targetPosition;
                StopMoving();
                return;
            }

            // SmoothDamp's max speed of 7 limits the result even though targetDirection is the
            // raw, unnormalized gap.
            CurrentVelocity = Vector2.SmoothDamp(CurrentVelocity, targetDirection * maxSpeed, ref CurrentVelocity, 0.1f, maxSpeed, Time.fixedDeltaTime);
            bodyRb.velocity = CurrentVelocity;

            if (CurrentVelocity == Vector2.zero)
            {
                isMoving = false;
            }

            if (!isMoving)
            {
                StopMoving();
            }
        }
    }

    private void StopMoving()
    {
        CurrentVelocity = Vector2.zero;
        bodyRb.velocity = Vector2.zero;
        isMoving = false;
    }

    public void MoveTo(Vector2 targetPos)
    {
        targetPosition = targetPos;
        // The direction from the starting point is kept for the overshoot test in FixedUpdate.
        targetDirection = targetPosition - bodyRb.position;

        isMoving = true;
        enabled = true;
    }

    public void Teleport(Vector2 position)
    {
        bodyRb.position = position;
        targetPosition = position;
        enabled = true;
    }
}

using UnityEngine;
using Sirenix.OdinInspector;

public class SwipeDoor : ActivableByButton
{
    public enum SwipeDoorState
    {
        CLOSED = 0,
        OPEN = 1
    }

    [ReadOnly]
    public SwipeDoorState CurrentState;
    [ReadOnly]
    public float CurrentLerp = 1;

    [Space]
    public bool AllowAction = true;
    [Space]
    public Vector2 Position_Closed;
    public Vector2 Position_Open;
    public float SpeedMultiplier = 15;

    public Transform selfTransform;
    public Rigidbody2D rb;

    public bool useSafetyCollider = true;
    [ShowIf("useSafetyCollider", true)]
    public Collider2D SafetyCollider;

    float CurrentVelocity;
    public bool useSmoothDamp = true;

    Vector2 startPosition;

    public SFX_Object SFX_OnOpen;
    public SFX_Object SFX_OnClose;

    void Start()
    {
        startPosition = selfTransform.position;
        if (button)
        {
            button.Event_ON += OnActivation;
            button.Event_OFF += OnDeactivation;
        }
    }

    void FixedUpdate()
    {
        if(CurrentState == SwipeDoorState.CLOSED)
        {
            if(CurrentLerp >= 0.99f)
            {
                CurrentLerp = 1;

                if (useSafetyCollider)
                     SafetyCollider.enabled = false;

                this.enabled = false;
            }

            else
            {
                if (useSmoothDamp)
                    CurrentLerp = Mathf.SmoothDamp(CurrentLerp, 1, ref CurrentVelocity, 1 / SpeedMultiplier, Mathf.Infinity, Time.fixedDeltaTime);

                else
                    CurrentLerp = Mathf.MoveTowards(CurrentLerp, 1, Time.fixedDeltaTime * SpeedMultiplier);
            }
        }

        else if(CurrentLerp <= 0.01f)
        {
            CurrentLerp = 0;

            if (useSafetyCollider)
                SafetyCollider.enabled = false;

            this.enabled = false;
        }

        else
        {
            if (useSmoothDamp)
                CurrentLerp = Mathf.SmoothDamp(CurrentLerp, 0, ref CurrentVelocity, 1 / SpeedMultiplier, Mathf.Infinity, Time.fixedDeltaTime);

            else
                CurrentLerp = Mathf.MoveTowards(CurrentLerp, 0, Time.fixedDeltaTime * SpeedMultiplier);
        }

        rb.MovePosition((selfTransform == rb.transform ? startPosition : (Vector2)selfTransform.position) + Vector2.Lerp(Position_Open, Position_Closed, CurrentLerp));
    }

    #if UNITY_EDITOR

    void Reset()
    {
        if (selfTransform == null)
            selfTransform = transform;

        if (rb == null)
            rb = GetComponent<Rigidbody2D>();

        button = GetComponent<BaseButton>();

        if (button == null)
            button = GetComponentInChildren<BaseButton>();
    }
    #endif

    [Button, HideInEditorMode]
    void OnActivation(bool instant = false)
    {
        if (!AllowAction)
            return;

        Open(instant);
    }

    [Button, HideInEditorMode]
    void OnDeactivation(bool instant = false)
    {
        if (!AllowAction)
            return;

        Close(instant);
    }

    public void Open(bool instant = false)
    {
        if (CurrentState == SwipeDoorState.OPEN)
            return;

        CurrentState = SwipeDoorState.OPEN;

        if (instant)
        {
            CurrentLerp = 0;
            rb.position = (Vector2)selfTransform.position + Position_Open;
        }

        else
        {
            GameManager.SoundSystem.PlayW_SFX(SFX_OnOpen, rb.position, 1);

            this.enabled = true;

            if (useSafetyCollider)
                SafetyCollider.enabled = true;
        }
    }

    public void Close(bool instant = false)
    {
        if (CurrentState == SwipeDoorState.CLOSED)
            return;

        CurrentState = SwipeDoorState.CLOSED;

        if (instant)
        {
            CurrentLerp = 1;
            rb.position = (Vector2)selfTransform.position + Position_Closed;
        }

        else
        {
            GameManager.SoundSystem.PlayW_SFX(SFX_OnClose, rb.position, 1);

            this.enabled = true;

            if (useSafetyCollider)
                SafetyCollider.enabled = true;
        }
    }

    [Button(ButtonSizes.Medium), HideInPlayMode]
    public void SwitchPosition_Editor()
    {
        if(CurrentState == SwipeDoorState.CLOSED)
        {
            CurrentState = SwipeDoorState.OPEN;
            CurrentLerp = 0;
            rb.transform.position = new Vector3(selfTransform.position.x + Position_Open.x, selfTransform.position.y + Position_Open.y, rb.transform.position.z);
        }

        else
        {
            CurrentState = SwipeDoorState.CLOSED;
            CurrentLerp = 1;
            rb.transform.position = new Vector3(selfTransform.position.x + Position_Closed.x, selfTransform.position.y + Position_Closed.y, rb.transform.position.z);
        }
    }

    void OnDrawGizmosSelected()
    {
        if (selfTransform == null)
            selfTransform = transform;

        Gizmos.color = Color.white;
        Gizmos.DrawLine(selfTransform.position + (Vector3)Position_Closed, selfTransform.position + (Vector3)Position_Open);

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(selfTransform.position + (Vector3)Position_Closed, 0.3f);

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(selfTransform.position + (Vector3)Position_Open, 0.3f);
    }
}

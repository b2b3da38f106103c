/*
 * A kickable toggle. Each kick flips isOn through TurnIt_ON or TurnIt_OFF and starts a press
 * animation, and further kicks are ignored until the animation finishes. FixedUpdate moves the
 * Rigidbody2D from normalPosition to pushedPosition over 0.175 s and back over 0.35 s. In SLEEPING
 * it snaps the body home, clears isMoving and disables itself until the next push.
 */
using Sirenix.OdinInspector;
using UnityEngine;


public class ButtonDoubleState : BaseButton
{
    public KickModule km;
    public Transform buttonTransform;
    public Rigidbody2D rb;
    public Transform selfTransform;

    [ReadOnly]
    public bool isMoving;

    [Space, Header("Audio")]
    public SFX_Object SFX_ButtonPushed;
    private Button_AnimState CurrentState;
    private float CurrentTime;

    public Vector3 normalPosition = new Vector3(-.375f, 0f, .1f);
    public Vector3 pushedPosition = new Vector3(.1f, 0f, .1f);
    #region Unity
    protected override void Start()
    {
        base.Start();
        km.Event_Kicked += OnKick;
    }

    #endregion

    #region Methods

    public void OnKick(NPC kicker, Vector2 position, Vector2 direction)
    {
        // isMoving blocks kicks for the whole press-and-return cycle, at least 0.525 s.
        if (isMoving) return;

        //Toggle between two states
        if (isOn)
        {
            // isOn is set before the call, so the state flips even when canBeActivated is false;
            // in that case TurnIt_OFF returns early without firing events.
            isOn = false;
            TurnIt_OFF();
        }
        else
        {
            isOn = true;
            TurnIt_ON();
        }

        // The press animation plays whether or not the events fired.
        OnPush_Animation();
    }

    protected override void OnPush_Animation(bool instant = false)
    {
        //SFX
        if(SFX_ButtonPushed)
            GameManager.SoundSystem.PlayW_SFX(SFX_ButtonPushed);
        
        // CurrentTime is not reset here. It is already 0 from SLEEPING, because isMoving keeps
        // kicks out until that state has run.
        CurrentState = Button_AnimState.PUSHED;
        isMoving = true;
        enabled = true;
    }

    protected override void OnUnpushed_Animation(bool instant = false)
    {
        CurrentState = Button_AnimState.UNPUSHED;

        if (!instant)
        {
            isMoving = true;
            enabled = true;
            CurrentTime = 0f;
        }
        else
        {
            // The instant path skips the return motion: it snaps to rest and goes straight to
            // SLEEPING without enabling FixedUpdate.
            rb.MovePosition(selfTransform.TransformPoint(normalPosition));

            CurrentState = Button_AnimState.SLEEPING;
            CurrentTime = 0f;
            isMoving = false;
        }
    }

    public enum Button_AnimState
    {
        SLEEPING,
        PUSHED,
        UNPUSHED
    }

    /// <summary>
    /// Positions are local offsets turned into world points with selfTransform.TransformPoint, so
    /// the button follows its parent's placement.
    /// </summary>
    void FixedUpdate()
    {
        switch (CurrentState)
        {
            case Button_AnimState.PUSHED:

                //IF time is up...
                if (CurrentTime >= .175f)
                {
                    rb.MovePosition(selfTransform.TransformPoint(pushedPosition));

                    // The return phase starts from the pushed pose. CurrentTime is reset so the
                    // 0.35 s timing begins at 0.
                    CurrentState = Button_AnimState.UNPUSHED;
                    CurrentTime = 0f;
                }
                else
                {
                    //Move towards pushed position
                    rb.MovePosition(selfTransform.TransformPoint(Vector3.Lerp(normalPosition, pushedPosition, CurrentTime / .175f)));
                    // CurrentTime grows by one fixed step per call and is capped at 0.175. With
                    // 0.02 s steps the push takes 9 steps, and the call after that snaps the body
                    // to the pushed pose.
                    CurrentTime = Mathf.MoveTowards(CurrentTime, .175f, Time.fixedDeltaTime);
                }
                break;

            case Button_AnimState.UNPUSHED:
                //IF time is up...
                if (CurrentTime >= .35f)
                {
                    rb.MovePosition(selfTransform.TransformPoint(normalPosition));

                    CurrentState = Button_AnimState.SLEEPING;
                }
                else
                {
                    //Move towards normal position
                    rb.MovePosition(selfTransform.TransformPoint(Vector3.Lerp(pushedPosition, normalPosition, CurrentTime / .35f)));
                    CurrentTime = Mathf.MoveTowards(CurrentTime, .35f, Time.fixedDeltaTime);
                }
                break;

            // Runs once after the return. It snaps the body home and disables the component, so
            // FixedUpdate stays quiet until OnPush_Animation enables it again.
            case Button_AnimState.SLEEPING:
                CurrentTime = 0f;

                rb.MovePosition(selfTransform.TransformPoint(normalPosition));

                enabled = false;
                isMoving = false;
                break;
            default:
                break;
        }
    }
    #endregion
}

/*
 * Animates a kicked button that turns on and springs back. A kick is accepted only while SLEEPING;
 * it turns the button on, plays the sound and re-enables the component. FixedUpdate moves the body
 * to the pushed position over 0.175 s, back over 0.35 s, then settles in SLEEPING, which snaps it
 * home and disables itself. Positions are local to selfTransform and applied with MovePosition.
 */
using UnityEngine;

public class SimpleButton : BaseButton
{
    public enum Button_AnimState
    {
        SLEEPING,
        PUSHED,
        UNPUSHED
    }
    /// <summary>
    /// Defaults to SLEEPING, the first enum value, so the first FixedUpdate snaps the button home
    /// and disables it.
    /// </summary>
    private Button_AnimState CurrentState;
    public KickModule km;
    public Transform buttonTransform;
    public Rigidbody2D rb;
    public Transform selfTransform;
    [Space]
    [Header("Audio")]
    public SFX_Object SFX_ButtonPushed;

    public Vector3 normalPosition = new Vector3(-0.375f, 0, 0.1f);
    public Vector3 pushedPosition = new Vector3(0.1f, 0, 0.1f);

    private float CurrentTime;

    protected override void Start()
    {
        base.Start();
        km.Event_Kicked += new System.Action<NPC, Vector2, Vector2>(OnPushed);
    }
    public void OnPushed(NPC kicker, Vector2 position, Vector2 direction)
    {
        if (!canBeActivated)
            return;
        if (CurrentState != Button_AnimState.SLEEPING)
            return;
        // Resets the timer for the push phase.
        CurrentTime = 0;
        CurrentState = Button_AnimState.PUSHED;
        TurnIt_ON(false);

        GameManager.SoundSystem.PlayW_SFX(SFX_ButtonPushed, selfTransform.position);

        this.enabled = true;
    }
    private void FixedUpdate()
    {
        switch (CurrentState)
        {
            case Button_AnimState.PUSHED:
                if (CurrentTime >= 0.175f)
                {
                    rb.MovePosition(selfTransform.TransformPoint(pushedPosition));
                    CurrentState = Button_AnimState.UNPUSHED;
                    CurrentTime = 0;
                }
                else
                {
                    // At 0.0875 s the factor is 0.5, so the button is halfway in.
                    rb.MovePosition(selfTransform.TransformPoint(Vector3.Lerp(normalPosition, pushedPosition, CurrentTime / 0.175f)));
                    CurrentTime = Mathf.MoveTowards(CurrentTime, 0.175f, Time.fixedDeltaTime);
                }
                break;
            case Button_AnimState.UNPUSHED:
                if (CurrentTime >= 0.35f)
                {
                    rb.MovePosition(selfTransform.TransformPoint(normalPosition));
                    CurrentState = Button_AnimState.SLEEPING;
                }
                else
                {
                    // The return takes twice as long as the push.
                    rb.MovePosition(selfTransform.TransformPoint(Vector3.Lerp(pushedPosition, normalPosition, CurrentTime / 0.35f)));
                    CurrentTime = Mathf.MoveTowards(CurrentTime, 0.35f, Time.fixedDeltaTime);
                }
                break;
            case Button_AnimState.SLEEPING:
                CurrentTime = 0;
                rb.MovePosition(selfTransform.TransformPoint(normalPosition));
                // Re-enabled only by the next accepted kick.
                this.enabled = false;
                break;
        }
    }
}

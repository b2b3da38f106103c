using UnityEngine;

public class EvilToaster : MonoBehaviour
{
    /// <summary>
    /// Position used for the jump and back-in sounds.
    /// </summary>
    public Transform SelfTransform;
    public CollisionWithPiku cwp;

    
    public Transform RestartPosition;
    public Animator animator;
    public SFX_Object SFX_Jump;
    public SFX_Object SFX_BackIn;

    float CurrentTime;
    public float initialDelay;
    private float TimeOnStart;

    int triggerID;

    [Space]
    public float Interval = 1f;


    public void PlaySFX_BackIn()
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_BackIn, SelfTransform.position);
    }


    void Start()
    {
        cwp.OnCollisionEvent += OnCollision;
        triggerID = Animator.StringToHash("Jump");
        // Adds three seconds to the start time, so the first jump waits 3 + initialDelay seconds.
        TimeOnStart = Time.time + 3;
    }

    void OnCollision(Piku piku)
    {
        // Ignores a Piku that is already dead, so one death is not triggered twice.
        if (piku.isDead)
            return;

        piku.Kill(RestartPosition);
    }

    public void PlaySFX()
    {
        GameManager.SoundSystem.PlayW_SFX(SFX_Jump, SelfTransform.position);
    }


    public void  Update()
    {
        if(TimeOnStart + initialDelay > Time.time)
        {
            return;
        }


        // CurrentTime starts at 0, so the first trigger fires as soon as the delay has passed;
        // after that it fires once every Interval seconds, counted down by frame time.
        if (CurrentTime <= 0)
        {
            animator.SetTrigger(triggerID);
            CurrentTime = Interval;
        }
        else
        {
            CurrentTime -= Time.deltaTime;
        }
    }
}

/*
 * Animates an on-screen saving indicator through a small state machine driven by Update with
 * unscaled time, so it keeps running while time is scaled to zero. Launch slides the logo in and
 * enables the component and the camera. After a 0.25 second ease-out, the logo holds for at least
 * 2.5 seconds, slides out once Stop has cleared shouldAppear, and then hides the image and
 * disables itself. The camera is turned off only when the transition module is not using it.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class SavingLogo : MonoBehaviour
{
    public static SavingLogo S;
    public TransitionModule transitionModule;
    [HideInInspector] public bool isUsingCamera = false;
    public Camera cam;
    public bool shouldAppear = false;
    public RectTransform recto;
    public Vector2 positionOnHide;
    public Vector2 positionOnShow;
    public Image img;

    [SerializeField] LogoState currentState = LogoState.SLEEPING;
    float currentTime = 0;
    float duration = 0.25f;
    
    float cooldown = 2.5f;
    float timeUntilCooldown = 0;

    private enum LogoState
    {
        SHOULD_APPEAR,
        COOLDOWN,
        CLOSING,
        SLEEPING
    }

    private void Awake()
    {
        // The last instance to wake becomes the shared S.
        S = this;
    }

    [Button(ButtonSizes.Medium)]
    public void Launch()
    {
        shouldAppear = true;
        currentTime = 0;

        // A Launch during the hold extends the hold instead of replaying the slide-in; from
        // CLOSING or SLEEPING the slide-in restarts from the hidden position.
        if (currentState == LogoState.COOLDOWN)
        {
            timeUntilCooldown = Time.unscaledTime + cooldown;
        }
        else
        {
            currentState = LogoState.SHOULD_APPEAR;
        }

        img.enabled = true;
        enabled = true;
        cam.enabled = isUsingCamera = true;
    }

    [Button(ButtonSizes.Medium)]
    public void Stop()
    {
        shouldAppear = false;
        // Re-enables Update so that a hold which has gone idle notices the request and starts
        // closing.
        enabled = true;
    }

    void Update()
    {
        switch (currentState)
        {
            case LogoState.SLEEPING:
                img.enabled = false;
                enabled = false;
                isUsingCamera = false;
                if (!transitionModule.isUsingCamera)
                {
                    cam.enabled = false;
                }
                break;
            case LogoState.COOLDOWN:
                {
                    if (Time.unscaledTime >= timeUntilCooldown)
                    {
                        if (shouldAppear)
                        {
                            // The hold has expired but the logo is still wanted, so Update is
                            // switched off until Stop turns it back on.
                            enabled = false;
                        }
                        else
                        {
                            currentState = LogoState.CLOSING;
                            currentTime = 0;
                        }
                    }
                } break;
            case LogoState.SHOULD_APPEAR:
                {
                    // For example, 0.125 s into the 0.25 s slide gives t=0.5; t is clamped to 1 on
                    // the last frame so the logo lands on positionOnShow.
                    float t = currentTime / duration;
                    if (t >= 1)
                    {
                        t = 1;
                        timeUntilCooldown = Time.unscaledTime + cooldown;
                        currentState = LogoState.COOLDOWN;
                    }
                    else
                    {
                        currentTime += Time.unscaledDeltaTime;
                    }
                    // LerpUnclamped lets the back easing carry the logo past the end position
                    // before it settles.
                    recto.anchoredPosition = Vector2.LerpUnclamped(positionOnHide, positionOnShow, EasingFunction.EaseOutBack(0,1,t));
                } break;
            case LogoState.CLOSING:
                {
                    float t = currentTime / duration;
                    if (t >= 1)
                    {
                        t = 1;
                        currentState = LogoState.SLEEPING;
                    }
                    else
                    {
                        currentTime += Time.unscaledDeltaTime;
                    }
                    recto.anchoredPosition = Vector2.LerpUnclamped(positionOnShow, positionOnHide, EasingFunction.EaseInBack(0,1,t));
                } break;
            default:
                break;
        }
    }
}

/*
 * The title screen's logo above the menu: the menu enables this when it opens on the title screen
 * (UI_PauseMenu.Launch), and the logo fades in over duration, on unscaled time, then this disables
 * itself.
 */
using UnityEngine;

public class UI_TitleScreen_LogoFade : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public float duration = 0.5f;

    private float currentTime;

    void OnEnable()
    {
        currentTime = 0;
        if (canvasGroup)
        {
            canvasGroup.alpha = 0;
        }
    }

    void Update()
    {
        currentTime += Time.unscaledDeltaTime;
        float t = Mathf.Clamp01(currentTime / duration);
        if (canvasGroup)
        {
            canvasGroup.alpha = EasingFunction.EaseOutSine(0f, 1f, t);
        }
        if (t >= 1)
        {
            enabled = false;
        }
    }
}

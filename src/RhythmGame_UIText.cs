/*
 * Animates a popup text's scale. A punch sets the scale, which then eases toward 1 while shown;
 * after the display time, or on ForceDisappear, it shrinks toward zero and then switches off both
 * itself and its wave effect. PunchIndefinite keeps the text shown until another punch or
 * ForceDisappear.
 */
using UnityEngine;

public class RhythmGame_UIText : MonoBehaviour
{
    float CurrentTime;
    public RectTransform selfRect;
    public TMPro.TextMeshProUGUI textComp;
    public TextFX_Wave WaveComp;

    bool ForceInfinite;
    bool ShouldDisappear = true;

    Vector3 CurrentScale = Vector3.zero;

    void Update()
    {
        if (!ShouldDisappear)
        {
            // Frame-rate-dependent easing toward full size at rate 7 per second, so a 1.5 punch
            // settles near 1.
            CurrentScale = Vector3.Lerp(CurrentScale, Vector3.one, Time.deltaTime * 7f);

            CurrentTime -= Time.deltaTime;
            if (!ForceInfinite && CurrentTime <= 0)
            {
                ShouldDisappear = true;
            }
        }
        else
        {
            // Shrinks at rate 10 per second until within 0.01 of zero, then snaps to zero and
            // stops updating.
            if (!MathHelpers.ApproximateVector2(CurrentScale, Vector2.zero, 0.01f))
            {
                CurrentScale = Vector3.Lerp(CurrentScale, Vector3.zero, Time.deltaTime * 10f);
            }
            else
            {
                CurrentScale = Vector3.zero;
                WaveComp.enabled = false;
                this.enabled = false;
            }
        }

        selfRect.localScale = CurrentScale;
    }

    public void PunchIndefinite(Vector3 newScale, bool withWave = false)
    {
        CurrentScale = newScale;
        selfRect.localScale = CurrentScale;
        CurrentTime = 0;
        ShouldDisappear = false;
        WaveComp.enabled = withWave;
        ForceInfinite = true;

        this.enabled = true;
    }

    public void Punch(Vector3 newScale, float displayTime = 1f, bool withWave = false)
    {
        CurrentScale = newScale;
        selfRect.localScale = CurrentScale;
        CurrentTime = displayTime;
        ShouldDisappear = false;
        WaveComp.enabled = withWave;
        ForceInfinite = false;

        this.enabled = true;
    }

    public void SetText(string text)
    {
        textComp.text = text;
    }

    /// <summary>
    /// Re-enables the component so Update can run the shrink even if it had gone idle.
    /// </summary>
    public void ForceDisappear()
    {
        ShouldDisappear = true;
        ForceInfinite = false;
        CurrentTime = 0;

        this.enabled = true;
    }
}

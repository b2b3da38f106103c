/*
 * Fades one AudioSource's volume in or out. Play and Stop set a start volume, a target and a
 * duration, then enable the component. Update steps the fade each frame and disables itself when
 * done. Sources flagged ShouldBeSync keep running silently instead of stopping, so they stay
 * aligned with the others.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class WorldMusic_Source : MonoBehaviour
{
    public AudioSource AS;
    private float targetVolume;

    [HideInInspector]
    public bool firstTimePlay = true;

    public bool ShouldBeSync;

    [HideInInspector]
    public bool TrueIsPlaying;

    [ReadOnly]
    public bool ShouldBePlaying;

    private float CurrentTime;
    private float targetDuration;
    private float volOnLerpStart;

    [Range(0, 1)]
    public float desiredVolume = 1f;

    private void Update()
    {
        // With a 2 second fade from 0 to 0.8, after 1 second CurrentTime/targetDuration is 0.5 and
        // the volume is 0.4.
        if (CurrentTime < targetDuration)
        {
            CurrentTime = Mathf.MoveTowards(CurrentTime, targetDuration, Time.deltaTime);
            AS.volume = Mathf.Lerp(volOnLerpStart, targetVolume, CurrentTime / targetDuration);
        }
        else
        {
            // A source told to play again before the fade ends has ShouldBePlaying set, so it is
            // not stopped here.
            if (!ShouldBePlaying && !ShouldBeSync)
            {
                AS.Stop();
            }
            enabled = false;
        }
    }

    public void Play(float fadeDuration = 5f)
    {
        ShouldBePlaying = true;
        if (!AS.isPlaying)
        {
            AS.Play();
        }

        // Already at the desired volume, so there is nothing to fade.
        if (AS.volume == desiredVolume)
        {
            return;
        }

        if (fadeDuration <= 0f)
        {
            AS.volume = targetVolume = desiredVolume;
            enabled = false;
            return;
        }

        // The first fade-in starts from silence, because the volume may have been preset to
        // desiredVolume.
        if (firstTimePlay)
        {
            AS.volume = 0f;
        }

        targetVolume = desiredVolume;
        CurrentTime = 0;
        targetDuration = fadeDuration;
        volOnLerpStart = AS.volume;

        enabled = true;

        firstTimePlay = false;
    }

    public void Stop(float fadeDuration = 5f)
    {
        ShouldBePlaying = false;
        // Already silent with no fade pending.
        if (AS.volume == 0f && targetVolume == 0f)
        {
            return;
        }

        if (fadeDuration <= 0f)
        {
            AS.volume = targetVolume = 0f;
            if (!ShouldBeSync)
                AS.Stop();
            enabled = false;
            return;
        }

        targetVolume = 0f;
        CurrentTime = 0;
        targetDuration = fadeDuration;
        volOnLerpStart = AS.volume;

        enabled = true;
    }

    [Button(ButtonSizes.Small)]
    protected void InstantStop()
    {
        Stop(0f);
    }

    [Button(ButtonSizes.Small)]
    protected void InstantStart()
    {
        Play(0f);
    }

    [Button(ButtonSizes.Small)]
    protected void PlayWithFade()
    {
        Play();
    }

    [Button(ButtonSizes.Small)]
    protected void StopWithFade()
    {
        Stop();
    }
}

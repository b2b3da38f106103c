/*
 * Wraps an AudioSource with volume fades. Play and Stop record a start volume, a target volume and
 * a duration, then enable the component. Update lerps the volume until the duration has passed,
 * then disables itself and stops the source if the fade ended at zero. For non-looping clips,
 * isPlaying also checks an estimated end time. The source can optionally pause along with the
 * game, and useUnscaledTime picks the clock used throughout.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;

public class SimpleAudioSource : MonoBehaviour
{
    public AudioSource AS;

    private float targetVolume;

    private float CurrentTime;
    private float targetDuration;
    private float volOnLerpStart;

    public bool ShouldSyncWithPause = false;

    float doneTime = 0;

    bool internal_isPlaying = false;
    public bool isPlaying
    {
        get
        {
            // A looping clip has no end time, so only the flag counts.
            if (AS.loop) return internal_isPlaying;

            // A non-looping clip stops counting as playing once doneTime passes, even if the flag
            // is still set.
            return (useUnscaledTime ? Time.unscaledTime : Time.time) < doneTime && internal_isPlaying;
        }
    }

    bool firstTimePlay = true;

    [Range(0, 1f)]
    public float desiredVolume = 1;

    public bool useUnscaledTime;


    private void Start()
    {
        // Picks up playback that was already started, for example by play-on-awake.
        internal_isPlaying = AS.isPlaying;

        if (ShouldSyncWithPause)
            GameManager.OnGamePaused += OnGamePaused;
    }

    private void OnDestroy()
    {
        if (ShouldSyncWithPause)
            GameManager.OnGamePaused -= OnGamePaused;
    }

    void OnGamePaused(bool isPaused)
    {
        if (isPaused)
        {
            if (!isPlaying) return;
            AS.Pause();
        }
        else
        {
            // Only a source still considered playing is resumed, so unpausing does not restart a
            // sound that has finished or been stopped.
            if (!isPlaying) return;
            AS.UnPause();
        }
    }

    private void Update()
    {
        if (CurrentTime < targetDuration)
        {
            CurrentTime = Mathf.MoveTowards(CurrentTime, targetDuration, useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            // Example: a 5 s fade from 0 to 1 reaches a volume of 0.5 after 2.5 s.
            AS.volume = Mathf.Lerp(volOnLerpStart, targetVolume, CurrentTime / targetDuration);
        }
        else
        {
            this.enabled = false;
            // Only a fade that ends at zero stops the source. A finished fade-in leaves it
            // playing.
            if (AS.volume <= 0)
            {
                if (AS.isPlaying) AS.Stop();
                internal_isPlaying = false;
            }
        }
    }

    public void Play(float fadeDuration = 5f)
    {
        AS.Play();
        internal_isPlaying = true;
        // The end time is the clip length divided by the absolute pitch, so a 10 s clip at pitch 2
        // ends after 5 s. AS.clip must be set.
        doneTime = (useUnscaledTime ? Time.unscaledTime : Time.time) + AS.clip.length / Mathf.Abs(AS.pitch);

        if (fadeDuration <= 0)
        {
            AS.volume = targetVolume = desiredVolume;
            this.enabled = false;
            return;
        }

        // Only the first faded Play starts from silence. Later calls fade from the current volume,
        // so replaying during a fade-out has no jump.
        if (firstTimePlay) AS.volume = 0;
        targetVolume = desiredVolume;
        CurrentTime = 0f;
        targetDuration = fadeDuration;
        volOnLerpStart = AS.volume;
        this.enabled = true;
        firstTimePlay = false;
    }

    public void Stop(float fadeDuration = 5f)
    {
        if (fadeDuration <= 0)
        {
            AS.volume = targetVolume = 0;
            AS.Stop();
            doneTime = useUnscaledTime ? Time.unscaledTime : Time.time;
            internal_isPlaying = false;
            this.enabled = false;
            return;
        }
        // The end time is set to the end of the fade, so a non-looping clip stops counting as
        // playing once the fade completes.
        doneTime = (useUnscaledTime ? Time.unscaledTime : Time.time) + fadeDuration;
        targetVolume = 0;
        CurrentTime = 0f;
        targetDuration = fadeDuration;
        volOnLerpStart = AS.volume;
        this.enabled = true;
    }

    [Button(ButtonSizes.Small)]
    protected void InstantStop() { Stop(0f); }

    [Button(ButtonSizes.Small)]
    protected void InstantStart() { Play(0f); }

    [Button(ButtonSizes.Small)]
    protected void PlayWithFade() { Play(); }

    [Button(ButtonSizes.Small)]
    protected void StopWithFade() { Stop(); }
}

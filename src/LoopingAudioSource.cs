/*
 * Plays a looping sound whose volume and stereo pan follow the source's position in the Piku
 * camera's viewport. A VisibilityDetector starts playback when the object becomes visible and
 * pauses it when it becomes invisible, but only while PUBLIC_shouldPlay is set; Play and Stop
 * change that flag. With shouldFadeOnPlay, starts and stops fade through fadeMultiplier, and a
 * fade-out ends by pausing the source and disabling the component.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class LoopingAudioSource : MonoBehaviour
{
    private Transform _selfTransform;

    public AudioSource audioSource;
    public VisibilityDetector vd;
    [Space]
    public bool shouldFadeOnPlay;
    private float fadeValueOnStart;
    private float fadeCurrentTime;
    private bool shouldFadeIn;
    private bool fadeIsDone;
    private Vector2 viewPortPos;
    private static Vector2 midScreen = new Vector2(0.5f, 0.5f);
    private float distance;
    public bool clamp_volumeDown;

    private Transform selfTransform { get { if (!_selfTransform) { _selfTransform = transform; } return _selfTransform; } }

    /// <summary>
    /// Holds the current internal state, separate from PUBLIC_shouldPlay, which records what
    /// callers asked for.
    /// </summary>
    private bool shouldBePlaying = true;
    [Space]
    public float maxVolume = 1f;
    public float fadeDuration = 0.75f;
    private float fadeMultiplier = 1f;
    [Space]
    [Range(0f, 3f)]
    public float minRadius = 0.3f;
    [Range(0f, 3f)]
    public float maxRadius = 0.7f;
    /// <summary>
    /// Here, rendererRadius is only drawn as a gizmo.
    /// </summary>
    [Range(5f, 100f)]
    [Space]
    public float rendererRadius = 20f;
    public float clampedVolumeDown = 0.1f;
    [Space]
    [LabelText("Is Playing")]
    public bool PUBLIC_shouldPlay = true;





    private void Awake() 
    {
        // Starts silent and subscribes before any Start can run.
        audioSource.volume = 0f;
        vd.Event_OnVisibilityChange += OnVisibilityChanged;
    }


    public void Update()
    {
        if (shouldFadeOnPlay) {
            UpdateFade();
        }

        UpdateAS();
    }


    private void UpdateFade()
    {
        if (fadeIsDone) {
            return;
        }

        // Calculate the t value of the fade based on the fade duration.
        float t = fadeCurrentTime / fadeDuration;

        // Update the fade.
        if (shouldFadeIn)
        {
            // If it's time to stop.
            if (t >= 1f) {
                fadeCurrentTime = fadeDuration;
                t = 1f;
                fadeIsDone = true;
            }
            else {
                // fadeCurrentTime counts up to fade in and down to fade out, so reversing mid-fade
                // continues from the current level. Stopping halfway through a 0.75 s fade-in
                // fades out over 0.375 s.
                fadeCurrentTime += Time.deltaTime;
            }
        }
        else {
            // If it's time to stop.
            if (t <= 0f) {
                fadeCurrentTime = 0f;
                t = 0f;
                fadeIsDone = true;

                // A finished fade-out pauses only if playback was not restarted in the meantime.
                if (!shouldBePlaying) {
                    audioSource.Pause();
                    enabled = false;
                } 
            }
            else {
                fadeCurrentTime -= Time.deltaTime;
            }
        }
        
        fadeMultiplier = t;
    }


    private void UpdateAS()
    {
        // Calculate stuff.
        viewPortPos = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(selfTransform.position);
        // Squared viewport distance from screen centre; the radii are squared below to match.
        distance = Vector2.SqrMagnitude(viewPortPos - midScreen);

        // Update volumes after maximum volume and falloffs and fading.
        if (clamp_volumeDown) {
            // With minRadius 0.3 and maxRadius 0.7, a distance of 0.5 from centre gives 0.25
            // squared, and InverseLerp(0.09, 0.49, 0.25) = 0.4, so volume is 0.6 × maxVolume.
            // Within 0.3 the volume is full, and beyond 0.7 it is clampedVolumeDown.
            float regularVolume = (1f - (Mathf.InverseLerp(minRadius * minRadius, maxRadius * maxRadius, distance))) * maxVolume * (shouldFadeOnPlay ? fadeMultiplier : 1f);
            audioSource.volume = regularVolume > clampedVolumeDown ? regularVolume : clampedVolumeDown;
        }
        else {
            audioSource.volume = (1f - (Mathf.InverseLerp(minRadius * minRadius, maxRadius * maxRadius, distance))) * maxVolume * (shouldFadeOnPlay ? fadeMultiplier : 1f);
        }

        // Update panning.
        float newPan = (viewPortPos.x - 0.5f) * 2f;
        // Viewport x 0 maps to pan -1 and x 1 to +1 before scaling.
        audioSource.panStereo = newPan * GameManager.SoundSystem.panMultiplier;
    }


    [Button()]
    public void Play(bool disableFade = false, bool restart = true)
    {
        if (!restart && PUBLIC_shouldPlay && audioSource.isPlaying) return;
        PUBLIC_shouldPlay = true;
        Play_Internal(disableFade);
    }


    [Button()]
    public void Stop(bool disableFade = false, bool withFade = true)
    {
        PUBLIC_shouldPlay = false;
        Stop_Internal(disableFade || !withFade);
    }


    private void Stop_Internal(bool disableFade = false)
    {
        shouldBePlaying = false;

        // Fade only if it should.
        if (shouldFadeOnPlay && !disableFade) {
            shouldFadeIn = false;
            fadeIsDone = false;
            UpdateFade();
            // Keeps Update running so the fade-out can finish.
            enabled = true;
        }
        else {
            audioSource.Pause();
            enabled = false;
        }
    }


    private void Play_Internal(bool disableFade = false)
    {
        shouldBePlaying = true;

        // Fade only if it should.
        if (shouldFadeOnPlay && !disableFade) {
            fadeIsDone = false;
            shouldFadeIn = true;
            UpdateFade();
        }
        else {
            // Volume is set before Play, so playback does not begin at Awake's zero or at an old
            // level.
            shouldFadeIn = true;
            fadeIsDone = true;
            fadeCurrentTime = fadeDuration;
            fadeMultiplier = 1f;
            UpdateAS();
        }

        audioSource.Play();
        enabled = true;
    }


    private void OnRendererVisible()
    {
        if (PUBLIC_shouldPlay) {
            Play_Internal();
        }
    }


    private void OnRendererInvisible()
    {
        if (PUBLIC_shouldPlay) {
            Stop_Internal();
        }
    }


    private void OnVisibilityChanged(bool isVisible)
    {
        if (isVisible) {
            OnRendererVisible();
        }
        else {
            OnRendererInvisible();
        }
    }


    private void OnDrawGizmosSelected()
    {
        if (!vd) {
            return;
        }

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(vd.transform.position, rendererRadius);
    }
}

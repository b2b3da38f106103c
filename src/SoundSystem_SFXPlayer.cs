/*
 * Plays one SFX clip on an AudioSource in one of three modes: flat, at a fixed world point, or
 * following a Transform. The positional modes project the point into the main camera's viewport
 * and may fall back to the second player's camera. They fade volume by squared distance from
 * screen centre and pan by horizontal offset. doneTime is the shared clock: isPlaying compares it
 * with Time.time. The component enables itself only when Update has per-frame work, looping or
 * following, and disables itself once doneTime passes. Pause syncing subscribes in Start and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;

public class SoundSystem_SFXPlayer : MonoBehaviour
{
    public AudioSource audioSource;

    public bool ShouldSyncWithPause;

    private bool isLooping;

    /// <summary>
    /// This reads doneTime rather than the AudioSource, and loops set doneTime to infinity. A loop
    /// therefore counts as playing until Stop or ResetSource.
    /// </summary>
    public bool isPlaying
    {
        get
        {
            return doneTime > Time.time;
        }
    }

    private float volumeMultiplier = 1;
    private float volume = 1;

    /// <summary>
    /// The radii are squared so they compare directly with SqrMagnitude without a square root. They
    /// mean 0.3 and 0.7 viewport units from centre.
    /// </summary>
    private const float minRadius = 0.3f * 0.3f;
    private const float maxRadius = 0.7f * 0.7f;

    void Start()
    {
        if (ShouldSyncWithPause)
            GameManager.OnGamePaused += OnGamePaused;
    }

    void OnDestroy()
    {
        if (ShouldSyncWithPause)
            GameManager.OnGamePaused -= OnGamePaused;
    }

    public void SetMultiplier(float multiplier)
    {
        volumeMultiplier = multiplier;
    }

    public void Play(SFX SFX, float multiplier = 1, bool shouldLoop = false)
    {
        if (SFX == null)
            return;

        if (!SFX.clip)
            return;

        // Each call replaces any multiplier set earlier through SetMultiplier.
        volumeMultiplier = multiplier;
        volume = SFX.volume;

        audioSource.clip = SFX.clip;
        audioSource.volume = volume * volumeMultiplier;
        audioSource.pitch = SFX.GetPitch();
        audioSource.panStereo = 0;
        audioSource.loop = shouldLoop;
        // The source is reused, so playback restarts from the clip's beginning.
        audioSource.time = 0;

        isLooping = shouldLoop;
        if (shouldLoop)
            doneTime = Mathf.Infinity;
        else
            doneTime = Time.time + audioSource.clip.length / Mathf.Abs(audioSource.pitch);
        follow_enabled = false;
        audioSource.Play();
        // Only loops need Update, which reapplies volume through SimpleLoopUpdate.
        enabled = shouldLoop;
    }

    public void Play(SFX SFX, Vector2 position, float multiplier = 1,bool shouldLoop = false)
    {
        if (SFX == null)
            return;

        if (!SFX.clip)
            return;

        volumeMultiplier = multiplier;
        volume = SFX.volume;

        Vector2 viewportPoint = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(position);
        float sqr_dist_mid = Vector2.SqrMagnitude(viewportPoint - midScreen);
        // Beyond 0.7 from centre on the main camera, non-single modes try the second camera. If
        // the point is still outside there, or in single mode, nothing plays, though volume fields
        // were already overwritten.
        if (sqr_dist_mid > maxRadius)
        {
            if (GameManager.CurrentPlayMode != PlayMode.SINGLE)
            {
                //Check for niku
                viewportPoint = LevelSpecific.S.splitCam.PikuCamera2.camComp.WorldToViewportPoint(position);
                sqr_dist_mid = Vector2.SqrMagnitude(viewportPoint - midScreen);

                if (sqr_dist_mid > maxRadius)
                    return;
            }
            else
            {
                return;
            }
        }

        // For example, viewport (0.9, 0.5) gives sqr distance 0.16. Volume is then 1 - (0.16 -
        // 0.09) / 0.4 = 0.825, and pan is 0.8 before the multiplier.
        float multiplyVolume = 1 - Mathf.InverseLerp(minRadius, maxRadius, sqr_dist_mid);
        float pan = ( viewportPoint.x - 0.5f )* 2;
        float calcPan = pan * GameManager.SoundSystem.panMultiplier;

        audioSource.clip = SFX.clip;
        volume *= multiplyVolume;
        audioSource.volume = volume * volumeMultiplier;
        audioSource.pitch = SFX.GetPitch();
        // The pan multiplier comes from the shared sound system, not from this class's constant.
        audioSource.panStereo = pan * (GameManager.SoundSystem.panMultiplier);
        audioSource.loop = shouldLoop;
        audioSource.time = 0;

        isLooping = shouldLoop;
        if (shouldLoop)
            doneTime = Mathf.Infinity;
        else
            doneTime = Time.time + audioSource.clip.length / Mathf.Abs(audioSource.pitch);
        follow_enabled = false;
        audioSource.Play();
        // The position is evaluated once. Non-looping positional sounds are not updated afterward.
        enabled = shouldLoop;
    }

    public void Play(SFX SFX, Transform target, float multiplier = 1, bool shouldLoop = false)
    {
        if (SFX == null)
            return;

        if (!SFX.clip)
            return;

        follow_target = target;
        follow_enabled = true;
        volumeMultiplier = multiplier;
        volume = SFX.volume;

        audioSource.clip = SFX.clip;
        audioSource.pitch = SFX.GetPitch();
        audioSource.loop = shouldLoop;
        audioSource.time = 0;

        isLooping = shouldLoop;
        if (shouldLoop)
            doneTime = Mathf.Infinity;
        else
            doneTime = Time.time + audioSource.clip.length / Mathf.Abs(audioSource.pitch);

        // Volume and pan are computed before Play, so the first audible frame already uses the
        // target's position.
        Follow_Update();

        audioSource.Play();
        // Following always needs Update to track the target. One-shots still disable themselves
        // after doneTime.
        enabled = true;
    }

    public void Play_Loop(SFX SFX, float multiplier)
    {
        Play(SFX, multiplier, true);
    }

    public void Play_Loop(SFX SFX, Vector2 position, float multiplier = 1)
    {
        Play(SFX, position, multiplier, true);
    }

    public void Play_Loop(SFX SFX, Transform target, float multiplier = 1)
    {
        Play(SFX, target, multiplier, true);
    }

    public void Stop()
    {
        follow_enabled = false;
        isLooping = false;
        // Setting doneTime to now makes isPlaying false at once.
        doneTime = Time.time;
        audioSource.Stop();
        enabled = false;
    }

    private static Vector2 midScreen = new Vector2(0.5f, 0.5f);

    [HideInInspector]
    const float panMultiplier = 0.7f;
    [HideInInspector]
    const float camMargin = 0.2f;

    public bool IsInViewport(Vector2 position)
    {
        // The point is treated as in view within a 0.2 margin past each edge, so x in (-0.2, 1.2)
        // qualifies.
        if (position.x > -camMargin && position.x < 1 + camMargin && position.y > -camMargin && position.y < 1 + camMargin)
            return true;
        return false;
    }

    private void Update()
    {
        // Once doneTime passes, per-frame work stops whatever the mode.
        if (!isPlaying)
        {
            enabled = false;
            return;
        }
        if (follow_enabled)
            Follow_Update();
        else if (isLooping)
            SimpleLoopUpdate();
        else
            enabled = false;
    }

    private void SimpleLoopUpdate()
    {
        audioSource.volume = volume * volumeMultiplier;
    }

    /// <summary>
    /// These radii are unsquared, 0.3 to 0.8, and are squared where used, so following fades over a
    /// wider range than the positional Play.
    /// </summary>
    private float follow_minRadius = 0.3f;
    private float follow_maxRadius = 0.8f;

    private void Follow_Update()
    {
        Vector2 viewportPoint = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(follow_target.position);
        float sqr_dist_mid = Vector2.SqrMagnitude(viewportPoint - midScreen);
        // Only COOP falls back here, and it uses NikuCam. There is no early return: a point beyond
        // 0.8 just clamps to zero volume.
        if(GameManager.CurrentPlayMode == PlayMode.COOP && sqr_dist_mid > follow_maxRadius * follow_maxRadius)
        {
            viewportPoint = LevelSpecific.S.NikuCam.camComp.WorldToViewportPoint(follow_target.position);
            sqr_dist_mid = Vector2.SqrMagnitude(viewportPoint - midScreen);
        }
        float mul_volume = 1 - Mathf.InverseLerp(follow_minRadius * follow_minRadius, follow_maxRadius * follow_maxRadius, sqr_dist_mid);
        float pan = (viewportPoint.x - 0.5f) * 2;
        mul_volume *= volume * volumeMultiplier;

        audioSource.volume = mul_volume;
        audioSource.panStereo = pan * (GameManager.SoundSystem.panMultiplier);
    }

    private bool follow_enabled;
    private Transform follow_target;

    private float doneTime;

    private void OnGamePaused(bool isPaused)
    {
        if (isPaused)
        {
            // Only sources still inside doneTime are paused or resumed. Finished ones are left
            // untouched.
            if (isPlaying)
                audioSource.Pause();
        }
        else
        {
            if (isPlaying)
                audioSource.UnPause();
        }
    }

    public void ResetSource()
    {
        // A zero doneTime makes isPlaying false, and clearing the clip readies the source for
        // reuse.
        doneTime = 0;
        follow_enabled = false;
        enabled = false;
        audioSource.Stop();
        audioSource.clip = null;
    }
}

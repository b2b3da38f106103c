/*
 * Coroutine helpers on AudioSource.
 */
using System.Collections;
using UnityEngine;

public static class AudioSourceWaitExtension
{
    // Plays the clip on the source and waits while the source is still playing it.
    public static IEnumerator WaitForClipPlayed(this AudioSource source, AudioClip clip)
    {
        if (source == null || clip == null)
        {
            yield break;
        }
        source.clip = clip;
        source.Play();
        while (source.isPlaying && source.clip == clip)
        {
            yield return null;
        }
    }
}

/*
 * Plays an SFX on an AudioSource as a one-shot.
 */
using UnityEngine;

namespace Pikuniku.Sound
{
    // Does not work for SFX with high or low volume
    public static class AduioSourceExtension
    {
        public static void Play(this AudioSource audioSource, SFX sfx)
        {
            if (!audioSource.isPlaying)
            {
                audioSource.pitch = (sfx.randomPitch) ? UnityEngine.Random.Range(sfx.pitchRange.x, sfx.pitchRange.y) : 1;
                audioSource.volume = sfx.volume;
                audioSource.PlayOneShot(sfx.clip);
            }
            else
            {
                // The pitch and volume set by the earlier sound stay in place, so the scale is
                // divided by the source volume. E.g. a source at 0.5 and an sfx at 0.25 give a
                // scale of 0.5, heard at 0.25.
                audioSource.PlayOneShot(sfx.clip, sfx.volume / audioSource.volume);
            }
        }
    }
}

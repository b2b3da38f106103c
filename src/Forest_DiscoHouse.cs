/*
 * Swaps the level's world music for a local track on StartMusic and back on StopMusic, each with
 * timed calls.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Forest_DiscoHouse : MonoBehaviour
{
    public SimpleAudioSource audioSource;

    public void StartMusic()
    {
        LevelSpecific.S.StopWorldMusic(1.5f);

        audioSource.Play(3.0f);
    }

    public void StopMusic()
    {
        LevelSpecific.S.ResumeWorldMusic(3.0f);

        audioSource.Stop(1.5f);
    }
}

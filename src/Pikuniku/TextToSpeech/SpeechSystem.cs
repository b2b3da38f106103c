/*
 * Voices a line by playing the syllable clips that the speaker's SpeechData builds from the text,
 * one after another, each waited on until it finishes.
 */
using System.Collections;
using UnityEngine;

namespace Pikuniku.TextToSpeech
{
    public class SpeechSystem : MonoBehaviour
    {
        public AudioSource AS;

        public Coroutine StartSpeaking(NPC npc, string line)
        {
            // Returns the Coroutine so the caller can wait on it or stop it.
            return this.StartCoroutine(this.Speak_Coroutine(npc.SpeechData, line));
        }

        private IEnumerator Speak_Coroutine(SpeechData speechData, string text)
        {
            foreach (AudioClip syllable in speechData.Parse(text))
            {
                yield return AS.WaitForClipPlayed(syllable);
            }
        }
    }
}

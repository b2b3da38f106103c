/*
 * A character's voice: the clip played when a dialogue line starts, by expression, and the syllable
 * clips SpeechSystem babbles a text with.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.TextToSpeech
{
    [CreateAssetMenu(fileName = "SpeechData", menuName = "Audio/SpeechData", order = 1)]
    public class SpeechData : ScriptableObject
    {
        public SFX Exp_NEUTRAL;
        public SFX Exp_HAPPY;
        public SFX Exp_MAD;
        public SFX Exp_THINKING;
        public SFX Exp_ANNOYED;
        public SFX Exp_SURPRISED;
        public SFX Exp_SAD;

        public AudioClip[] Syllables;

        const string Vowels = "aeiouyàáâäãåæèéêëìíîïòóôöõøœùúûü";

        // Cuts the text into syllables (consonants closed by a run of vowels; a letter of a script
        // without such vowels makes one by itself) and gives the clip of each: the same syllable
        // always sounds the same.
        public List<AudioClip> Parse(string text)
        {
            List<AudioClip> clips = new List<AudioClip>();
            if (Syllables == null || Syllables.Length == 0 || string.IsNullOrEmpty(text))
            {
                return clips;
            }

            int hash = 0;
            int length = 0;
            bool inVowels = false;
            string lower = text.ToLowerInvariant();
            for (int i = 0; i < lower.Length; i++)
            {
                char c = lower[i];
                if (!char.IsLetterOrDigit(c))
                {
                    AddSyllable(clips, hash, ref length);
                    hash = 0;
                    inVowels = false;
                    continue;
                }

                bool isVowel = Vowels.IndexOf(c) >= 0;
                if (c > '\u2E80')
                {
                    AddSyllable(clips, hash, ref length);
                    hash = c;
                    length = 1;
                    AddSyllable(clips, hash, ref length);
                    hash = 0;
                    inVowels = false;
                    continue;
                }

                if (inVowels && !isVowel)
                {
                    AddSyllable(clips, hash, ref length);
                    hash = 0;
                }
                hash = hash * 31 + c;
                length++;
                inVowels = isVowel;
            }
            AddSyllable(clips, hash, ref length);
            return clips;
        }

        void AddSyllable(List<AudioClip> clips, int hash, ref int length)
        {
            if (length == 0)
            {
                return;
            }
            int index = (hash & int.MaxValue) % Syllables.Length;
            if (Syllables[index] != null)
            {
                clips.Add(Syllables[index]);
            }
            length = 0;
        }
    }
}

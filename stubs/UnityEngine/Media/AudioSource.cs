// Stand-in for UnityEngine.AudioSource: no sound; playback position and isPlaying follow the DSP clock
// (unscaled time) from the moment of Play, scaled by pitch, ending at the clip's length unless looping.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip currentClip;
        private float currentPitch = 1f;
        private bool looping;
        private bool playing;
        private bool paused;
        private float anchorPosition;
        private double anchorDsp;
        private double scheduledStart;
        private double scheduledEnd = double.PositiveInfinity;
        private float stoppedPosition;
        private double oneShotEnd;

        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool bypassEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioClip clip
        {
            get { return currentClip; }
            set
            {
                if (!ReferenceEquals(currentClip, value))
                {
                    Halt();
                }
                currentClip = value;
            }
        }

        public float pitch
        {
            get { return currentPitch; }
            set
            {
                Settle();
                currentPitch = value;
            }
        }

        public bool loop
        {
            get { return looping; }
            set
            {
                Settle();
                looping = value;
            }
        }

        public float time
        {
            get
            {
                if (Settle())
                {
                    return anchorPosition;
                }
                return stoppedPosition;
            }
            set
            {
                if (Settle())
                {
                    anchorPosition = value;
                    anchorDsp = AudioSettings.dspTime;
                }
                else
                {
                    stoppedPosition = value;
                }
            }
        }

        public bool isPlaying
        {
            get { return Settle() || AudioSettings.dspTime < oneShotEnd; }
        }

        public void Play()
        {
            StartAt(AudioSettings.dspTime);
        }

        public void Play(ulong delay)
        {
            StartAt(AudioSettings.dspTime + delay / 44100.0);
        }

        public void PlayScheduled(double time)
        {
            StartAt(time);
        }

        public void Stop()
        {
            Halt();
            oneShotEnd = 0;
        }

        public void Pause()
        {
            if (Settle())
            {
                stoppedPosition = anchorPosition;
                playing = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                playing = true;
                anchorPosition = stoppedPosition;
                anchorDsp = AudioSettings.dspTime;
                scheduledStart = anchorDsp;
                scheduledEnd = double.PositiveInfinity;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>
        /// volumeScale is ignored; a one-shot only holds isPlaying true until its end time, which
        /// is computed once from the pitch at the call, so later pitch changes do not stretch it as
        /// they would in Unity.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            float rate = currentPitch > 0f ? currentPitch : 1f;
            double end = AudioSettings.dspTime + clip.length / rate;
            if (end > oneShotEnd)
            {
                oneShotEnd = end;
            }
        }

        private void StartAt(double start)
        {
            if (currentClip == null)
            {
                return;
            }
            float position = playing ? 0f : stoppedPosition;
            playing = true;
            paused = false;
            anchorPosition = position;
            anchorDsp = AudioSettings.dspTime;
            scheduledStart = start;
            scheduledEnd = double.PositiveInfinity;
        }

        private void Halt()
        {
            playing = false;
            paused = false;
            stoppedPosition = 0f;
        }

        // Brings the anchor up to now; returns whether the source is still playing its clip.
        private bool Settle()
        {
            if (!playing)
            {
                return false;
            }
            double now = AudioSettings.dspTime;
            if (currentClip == null || now >= scheduledEnd)
            {
                Halt();
                return false;
            }
            double start = anchorDsp > scheduledStart ? anchorDsp : scheduledStart;
            if (now <= start)
            {
                return true;
            }
            double position = anchorPosition + (now - start) * currentPitch;
            double length = currentClip.length;
            if (position >= length || position < 0)
            {
                if (!looping || length <= 0)
                {
                    Halt();
                    return false;
                }
                position %= length;
                if (position < 0)
                {
                    position += length;
                }
            }
            anchorPosition = (float)position;
            anchorDsp = now;
            return true;
        }
    }
}

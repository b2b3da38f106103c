// Stand-in for UnityEngine.Playables.PlayableDirector: nothing is animated; time advances with the loop's
// scaled time while playing and is read lazily against the asset's duration and the wrap mode.
using System;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        private bool playing;
        private double anchorTime;
        private float anchorClock;
        private double pausedTime;

        public PlayableAsset playableAsset { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public bool playOnAwake { get; set; } = true;
        public double initialTime { get; set; }

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public double duration
        {
            get { return playableAsset == null ? 0.0 : playableAsset.duration; }
        }

        public PlayState state
        {
            get { return Settle() ? PlayState.Playing : PlayState.Paused; }
        }

        public double time
        {
            get
            {
                if (!Settle())
                {
                    return pausedTime;
                }
                double t = anchorTime + (Time.time - anchorClock);
                double length = duration;
                if (t >= length)
                {
                    if (extrapolationMode == DirectorWrapMode.Loop && length > 0)
                    {
                        t %= length;
                    }
                    else
                    {
                        t = length;
                    }
                }
                return t;
            }
            set
            {
                if (Settle())
                {
                    anchorTime = value;
                    anchorClock = Time.time;
                }
                else
                {
                    pausedTime = value;
                }
            }
        }

        public void Play()
        {
            if (playableAsset == null || Settle())
            {
                return;
            }
            playing = true;
            anchorTime = pausedTime;
            anchorClock = Time.time;
            if (played != null)
            {
                played(this);
            }
        }

        public void Play(PlayableAsset asset)
        {
            Stop();
            playableAsset = asset;
            Play();
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            Stop();
            playableAsset = asset;
            extrapolationMode = mode;
            Play();
        }

        public void Pause()
        {
            if (Settle())
            {
                pausedTime = time;
                playing = false;
                if (paused != null)
                {
                    paused(this);
                }
            }
        }

        public void Resume()
        {
            Play();
        }

        public void Stop()
        {
            bool wasPlaying = Settle();
            playing = false;
            pausedTime = initialTime;
            if (wasPlaying && stopped != null)
            {
                stopped(this);
            }
        }

        // Ends a None-wrapped play once its time has passed the duration; returns whether still playing.
        private bool Settle()
        {
            if (!playing)
            {
                return false;
            }
            // The end of a None-wrapped play is only noticed here, when state, time, Play, Pause
            // or Stop is called, so stopped fires at that call; Unity's director stops and raises
            // stopped on its own during its update.
            if (extrapolationMode == DirectorWrapMode.None && anchorTime + (Time.time - anchorClock) >= duration)
            {
                playing = false;
                pausedTime = initialTime;
                if (stopped != null)
                {
                    stopped(this);
                }
                return false;
            }
            return true;
        }
    }
}

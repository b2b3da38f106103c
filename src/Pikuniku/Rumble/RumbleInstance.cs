/*
 * One vibration playing on a player's controller: a one-shot that ends after its duration, or a
 * loop that runs until Stop(). multiplier scales its levels; the player's PikuPlayer sums the
 * instances each frame and drives the motors.
 */
using UnityEngine;

namespace Pikuniku.Rumble
{
    public class RumbleInstance
    {
        public float multiplier = 1f;

        private readonly float lowMotor;
        private readonly float highMotor;
        private readonly AnimationCurve envelope;
        private readonly float duration;
        private readonly float startTime;
        private bool stopped;

        private bool isLoop
        {
            get { return duration <= 0f; }
        }

        public RumbleInstance(float lowMotor, float highMotor, AnimationCurve envelope, float duration, float startTime)
        {
            this.lowMotor = lowMotor;
            this.highMotor = highMotor;
            this.envelope = envelope;
            this.duration = duration;
            this.startTime = startTime;
        }

        public void Stop()
        {
            stopped = true;
        }

        public bool IsFinished(float time)
        {
            return stopped || (!isLoop && time - startTime >= duration);
        }

        // Motor levels at the given time: a loop holds its levels, a one-shot follows its envelope.
        public void GetLevels(float time, out float low, out float high)
        {
            float factor = multiplier;
            if (!isLoop && envelope != null)
            {
                factor *= envelope.Evaluate(Mathf.Clamp01((time - startTime) / duration));
            }
            low = lowMotor * factor;
            high = highMotor * factor;
        }
    }
}

// Stand-in for UnityEngine.ParticleSystem: play/pause/stop state and emitted particles, which live for their
// lifetime on the simulation clock (scaled time). Nothing moves or renders; Play emits nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private readonly MainModule m_Main = new MainModule();
        /// <summary>
        /// Start speed and the particle cap are fixed here, while Unity lets main.startSpeed and
        /// main.maxParticles (default 1000) change; every emitted particle defaults to a speed of 5
        /// along z.
        /// </summary>
        private MinMaxCurve mainStartSpeed = 5f;
        private int mainMaxParticles = 1000;

        private bool playing;
        private bool emitting;
        private bool paused;
        private float clockBase;
        private float clockAnchor;
        private float playStartClock;
        private readonly List<Live> live = new List<Live>();

        internal readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisionEvents = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
        internal readonly Dictionary<ParticleSystemTriggerEventType, List<Particle>> triggerParticles = new Dictionary<ParticleSystemTriggerEventType, List<Particle>>();

        private struct Live
        {
            public Particle particle;
            public float birth;
        }

        public MainModule main
        {
            get { return m_Main; }
        }

        public bool isPlaying
        {
            get
            {
                Settle();
                return playing && !paused;
            }
        }

        public bool isPaused
        {
            get { return paused; }
        }

        public int particleCount
        {
            get
            {
                Settle();
                return live.Count;
            }
        }

        public float time
        {
            get
            {
                Settle();
                if (!playing && !paused)
                {
                    return 0f;
                }
                float t = Clock() - playStartClock;
                if (m_Main.loop && m_Main.duration > 0f)
                {
                    t %= m_Main.duration;
                }
                return Mathf.Min(t, m_Main.duration);
            }
            set
            {
                playStartClock = Clock() - value;
            }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.PlaySelf();
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.StopSelf(stopBehavior);
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.PauseSelf();
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.live.Clear();
            }
        }

        public void Emit(int count)
        {
            Emit(new EmitParams(), count);
        }

        public void Emit(EmitParams emitParams, int count)
        {
            Settle();
            float now = Clock();
            for (int i = 0; i < count && live.Count < mainMaxParticles; i++)
            {
                float lifetime = emitParams.setStartLifetime ?? m_Main.startLifetime.Value();
                Particle particle = new Particle();
                particle.position = emitParams.setPosition ?? Vector3.zero;
                particle.velocity = emitParams.setVelocity ?? new Vector3(0f, 0f, mainStartSpeed.Value());
                particle.startSize = emitParams.setStartSize ?? m_Main.startSize.Value();
                // Only the gradient's single color is used; Unity's random pick between two colors
                // is not honoured.
                particle.startColor = emitParams.setStartColor ?? (Color32)m_Main.startColor.color;
                particle.startLifetime = lifetime;
                // remainingLifetime is set once and never counts down as in Unity; Settle decides
                // expiry from birth time against startLifetime.
                particle.remainingLifetime = lifetime;
                Live entry = new Live();
                entry.particle = particle;
                entry.birth = now;
                live.Add(entry);
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (withChildren && gameObject != null)
            {
                return GetComponentsInChildren<ParticleSystem>(true);
            }
            return new ParticleSystem[] { this };
        }

        private float Clock()
        {
            if (paused)
            {
                return clockBase;
            }
            return clockBase + (Time.time - clockAnchor);
        }

        private void PlaySelf()
        {
            if (paused)
            {
                clockAnchor = Time.time;
                paused = false;
                return;
            }
            Settle();
            if (playing && emitting)
            {
                return;
            }
            playing = true;
            emitting = true;
            playStartClock = Clock();
        }

        private void StopSelf(ParticleSystemStopBehavior stopBehavior)
        {
            if (paused)
            {
                clockAnchor = Time.time;
                paused = false;
            }
            emitting = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
            {
                live.Clear();
                playing = false;
            }
            Settle();
        }

        private void PauseSelf()
        {
            if (!paused)
            {
                clockBase = Clock();
                paused = true;
            }
        }

        private void Settle()
        {
            float now = Clock();
            live.RemoveAll(entry => now - entry.birth >= entry.particle.startLifetime);
            if (playing && emitting && !m_Main.loop && now - playStartClock >= m_Main.duration)
            {
                emitting = false;
            }
            if (playing && !emitting && live.Count == 0)
            {
                playing = false;
            }
        }

        // A class the system keeps rather than Unity's struct handle: either way, a copy taken from main edits the system.
        public sealed class MainModule
        {
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public bool playOnAwake { get; set; } = true;
            public MinMaxCurve startLifetime { get; set; } = 5f;
            public MinMaxCurve startSize { get; set; } = 1f;
            public MinMaxGradient startColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
            }

            public float constant
            {
                get { return constantMax; }
                set { constantMax = value; }
            }

            internal float Value()
            {
                // Two constants give their midpoint every time, where Unity picks a random value
                // between them for each particle; any other mode gives constantMax.
                return mode == ParticleSystemCurveMode.TwoConstants ? (constantMin + constantMax) * 0.5f : constantMax;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }

            public MinMaxGradient(Color color)
            {
                this.color = color;
                colorMin = color;
                colorMax = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct EmitParams
        {
            // What the game set; null takes the system's own.
            internal Vector3? setPosition;
            internal Vector3? setVelocity;
            internal float? setStartLifetime;
            internal float? setStartSize;
            internal Color32? setStartColor;

            /// <summary>
            /// Stored but ignored by Emit, while in Unity it offsets the given position by the
            /// shape module.
            /// </summary>
            public bool applyShapeToPosition { get; set; }

            public Vector3 position
            {
                get { return setPosition.GetValueOrDefault(); }
                set { setPosition = value; }
            }

            public Vector3 velocity
            {
                get { return setVelocity.GetValueOrDefault(); }
                set { setVelocity = value; }
            }

            public float startLifetime
            {
                get { return setStartLifetime.GetValueOrDefault(); }
                set { setStartLifetime = value; }
            }

            public float startSize
            {
                get { return setStartSize.GetValueOrDefault(); }
                set { setStartSize = value; }
            }

            public Color32 startColor
            {
                get { return setStartColor.GetValueOrDefault(); }
                set { setStartColor = value; }
            }
        }
    }
}

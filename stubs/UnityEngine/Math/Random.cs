// Stand-in for UnityEngine.Random: seedable static random source (xorshift128), reseeded by InitState; starts from seed 0 so runs repeat.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s0;
        static uint s1;
        static uint s2;
        static uint s3;
        static int currentSeed;

        static Random()
        {
            // The static constructor always seeds with 0, so every run produces the same sequence
            // until InitState or seed is called. Unity instead seeds its generator with a varying
            // value at startup.
            InitState(0);
        }

        public static void InitState(int seed)
        {
            currentSeed = seed;
            // Spread the seed over the four state words (same recurrence as the classic MT seeding step).
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0u)
            {
                s3 = 1u;
            }
        }

        public static int seed
        {
            get { return currentSeed; }
            set { InitState(value); }
        }

        static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        static float NextFloat01Inclusive()
        {
            return (NextUInt() & 0x7FFFFFu) / 8388607f;
        }

        public static float value
        {
            get { return NextFloat01Inclusive(); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = NextFloat01Inclusive();
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                uint span = (uint)(maxExclusive - minInclusive);
                return minInclusive + (int)(NextUInt() % span);
            }
            if (minInclusive > maxExclusive)
            {
                uint span = (uint)(minInclusive - maxExclusive);
                return minInclusive - (int)(NextUInt() % span);
            }
            return minInclusive;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }
    }
}

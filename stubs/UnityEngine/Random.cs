// Stand-in for Unity's UnityEngine (math): Random, one seedable System.Random so runs repeat (default seed fixed).
using System;

namespace UnityEngine
{
    public static class Random
    {
        public const int DefaultSeed = 12345;
        static System.Random rng = new System.Random(DefaultSeed);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // min <= result < max; with min > max, as in Unity, max < result <= min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            long span = Math.Abs((long)maxExclusive - minInclusive), k = (long)(rng.NextDouble() * span);
            return minInclusive < maxExclusive ? (int)(minInclusive + k) : (int)(minInclusive - k);
        }
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static float value => rng.Next(0, 0x1000001) / (float)0x1000000; // [0, 1], both ends included

        public static Vector3 onUnitSphere
        {
            get
            {
                // uniform direction: z uniform in [-1,1], angle uniform in [0,2pi)
                float z = Range(-1f, 1f), a = (float)(rng.NextDouble() * 2.0 * Math.PI), r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }
    }
}

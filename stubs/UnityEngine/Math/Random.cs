// Stand-in for Unity's Random (UnityEngine.Random): int Range is max-exclusive, float Range and value are inclusive.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        /// <summary>
        /// The same seed gives a different sequence here than Unity gives, because this stub uses
        /// System.Random.
        /// </summary>
        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)s_Rng.NextInt64(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return (int)s_Rng.NextInt64((long)maxExclusive + 1, (long)minInclusive + 1);
            return minInclusive;
        }
    }
}

// Stand-in for Unity's UnityEngine.Random (seedable with InitState).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rnd = new System.Random();

        public static void InitState(int seed)
        {
            rnd = new System.Random(seed);
        }

        public static float value => (float)rnd.NextDouble();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? rnd.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }
}

// Stand-in for Unity's UnityEngine.Random (plain System.Random).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rnd = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? rnd.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }
}

// Stand-in for the Unity engine's Random: ranges drawn from System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>max is exclusive; equal bounds give min.</summary>
        public static int Range(int min, int max)
        {
            lock (generator)
            {
                if (max > min) return min + generator.Next(max - min);
                if (max < min) return max + 1 + generator.Next(min - max);
                return min;
            }
        }

        /// <summary>Both bounds are inclusive.</summary>
        public static float Range(float min, float max)
        {
            lock (generator)
            {
                return min + (float)generator.NextDouble() * (max - min);
            }
        }
    }
}

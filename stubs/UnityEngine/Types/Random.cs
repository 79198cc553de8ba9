// Stand-in for Unity's Random (UnityEngine): the shared random generator, backed by System.Random.
namespace UnityEngine
{
    /// <summary>Shared random generator; InitState re-seeds it so draws repeat.</summary>
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Re-creates the generator from the seed.</summary>
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>An int in [min, max); min when max is not above min.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * (generator.Next(0x1000001) / (float)0x1000000);
        }
    }
}

// Stand-in for the Unity engine's Random: a seeded generator so that runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static int s_seed = 12345;
        static System.Random s_rng = new System.Random(12345);

        // Setting the seed restarts the sequence.
        public static int seed
        {
            get { return s_seed; }
            set { s_seed = value; s_rng = new System.Random(value); }
        }

        // In [0, 1].
        public static float value { get { return s_rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        // Min included, max excluded; min when the range is empty.
        public static int Range(int min, int max)
        {
            return max <= min ? min : min + s_rng.Next(max - min);
        }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }
}

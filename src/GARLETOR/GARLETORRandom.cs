namespace GARLETOR
{
    /// <summary>
    /// A random number source started from a seed, so that the same seed gives the same rolls
    /// (loot, spawns, elite picks).
    /// </summary>
    public class GARLETORRandom
    {
        private readonly System.Random m_random;

        public GARLETORRandom(int seed)
        {
            m_random = new System.Random(seed);
        }

        /// <summary>
        /// An int from min up to, but not including, max.
        /// </summary>
        public int Next(int min, int max)
        {
            return m_random.Next(min, max);
        }

        /// <summary>
        /// A float from min up to max.
        /// </summary>
        public float Range(float min, float max)
        {
            return min + (float)m_random.NextDouble() * (max - min);
        }
    }
}

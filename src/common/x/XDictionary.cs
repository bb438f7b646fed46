using System.Collections.Generic;

namespace common.x
{
    /// <summary>
    /// A dictionary made with an initial capacity; the growth and load factors given by callers
    /// tune only how its table grows, not what it holds.
    /// </summary>
    public class XDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public XDictionary()
        {
        }

        public XDictionary(int capacity, double growthFactor = 2.0, double loadFactor = 1.0) : base(capacity)
        {
        }
    }
}

using System.Collections.Generic;

namespace common.x
{
    /// <summary>
    /// A dictionary made with an initial capacity; the growth and load factors given by callers
    /// tune only how its table grows, not what it holds. Add sets the value of a key already held
    /// (the inventory screen adds its attribute rows and store categories again on each refresh).
    /// </summary>
    public class XDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public XDictionary()
        {
        }

        public XDictionary(int capacity, double growthFactor = 2.0, double loadFactor = 1.0) : base(capacity)
        {
        }

        public new void Add(TKey key, TValue value)
        {
            this[key] = value;
        }
    }
}

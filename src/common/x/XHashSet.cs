using System.Collections.Generic;

namespace common.x
{
    /// <summary>
    /// A set of values with constant-time Add, Remove and Contains.
    /// </summary>
    public class XHashSet<T> : HashSet<T>
    {
        public XHashSet()
        {
        }

        public XHashSet(int capacity) : base(capacity)
        {
        }

        public XHashSet(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using TalviNia;

public partial class RulesSystemCallbacks
{
    /// <summary>
    /// A pooled list of objects for rule searches; disposing it (a using block) puts it back in
    /// the pool, empty.
    /// </summary>
    public class ObjectList : IDisposable
    {
        public static IPool<ObjectList> pool = PoolHelper.Create<ObjectList>(Create, Clear, 16);

        public List<object> list = new List<object>();

        private static ObjectList Create()
        {
            return new ObjectList();
        }

        private static void Clear(ObjectList objectList)
        {
            objectList.list.Clear();
        }

        /// <summary>
        /// Exchanges the contents of the two lists.
        /// </summary>
        public static void SwapLists(ObjectList a, ObjectList b)
        {
            List<object> held = a.list;
            a.list = b.list;
            b.list = held;
        }

        /// <summary>
        /// Keeps only the objects that are also in other.
        /// </summary>
        public void Intersect(ObjectList other)
        {
            list.RemoveAll(o => !other.list.Contains(o));
        }

        public void Dispose()
        {
            pool.Destroy(this);
        }
    }
}

using System;
using System.Collections.Generic;

namespace TalviNia
{
    /// <summary>
    /// Makes pools of reusable objects: Create hands out a free object (making one with the create
    /// function when none is free), and Destroy empties it with the clear function and keeps it for
    /// the next Create.
    /// </summary>
    public static class PoolHelper
    {
        public static IPool<T> Create<T>(Func<T> create, Action<T> clear, int capacity)
        {
            return new Pool<T>(create, clear, capacity);
        }

        private class Pool<T> : IPool<T>
        {
            private readonly Func<T> m_create;
            private readonly Action<T> m_clear;
            private readonly Stack<T> m_free;

            public Pool(Func<T> create, Action<T> clear, int capacity)
            {
                m_create = create;
                m_clear = clear;
                m_free = new Stack<T>(capacity);
            }

            public T Create()
            {
                return m_free.Count > 0 ? m_free.Pop() : m_create();
            }

            public void Destroy(T t)
            {
                m_clear(t);
                m_free.Push(t);
            }
        }
    }
}

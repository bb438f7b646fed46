// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
// Scripts: MonoBehaviour, the engine's messages found by name, coroutines and what they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of the game's scripts. The engine sends its messages (Awake, OnEnable, Start,
    /// Update, ...) by name, and runs the script's coroutines and Invokes.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_onEnabled;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, time = Time.time + time });
        }

        public void CancelInvoke()
        {
            EngineLoop.s_invokes.RemoveAll(i => i.target == this);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.s_invokes.RemoveAll(i => i.target == this && i.method == methodName);
        }
    }

    /// <summary>
    /// Finds and calls the engine's messages on scripts by name, private ones included.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>The instance method of that name with at most one parameter, on the type or
        /// a base class below MonoBehaviour; null if there is none.</summary>
        public static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> methods;
            lock (s_cache)
            {
                if (!s_cache.TryGetValue(type, out methods))
                {
                    methods = new Dictionary<string, MethodInfo>();
                    s_cache[type] = methods;
                }
                MethodInfo found;
                if (methods.TryGetValue(name, out found))
                {
                    return found;
                }
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                        {
                            found = m;
                            if (m.GetParameters().Length == 0)
                            {
                                break;
                            }
                        }
                    }
                }
                methods[name] = found;
                return found;
            }
        }

        /// <summary>Calls the message if the script has it (an IEnumerator result runs as a
        /// coroutine); an exception is logged. Returns whether the script has the message.</summary>
        public static bool Send(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new object[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
            }
            try
            {
                IEnumerator routine = m.Invoke(target, args) as IEnumerator;
                if (routine != null && target.m_gameObject != null && target.m_gameObject.activeInHierarchy)
                {
                    EngineLoop.StartCoroutine(target, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }

    /// <summary>
    /// What a coroutine can wait on.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what
    /// the top one waits on.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_resumeTime;
        internal bool m_done;
        internal bool m_stopped;
        /// <summary>The frame, and part of it, of the last yield: a wait lasts at least until
        /// the next frame (WaitForEndOfFrame until the next end of a frame).</summary>
        internal int m_yieldFrame;
        internal bool m_yieldedAtEnd;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        /// <summary>Whether what it waits on is over, in the given part of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            bool sameFrame = m_yieldFrame == Time.frameCount;
            if (m_wait is WaitForEndOfFrame)
            {
                return endOfFrame && !(sameFrame && m_yieldedAtEnd);
            }
            if (endOfFrame || sameFrame)
            {
                return false;
            }
            if (m_wait is WaitForSeconds)
            {
                return Time.time >= m_resumeTime;
            }
            AsyncOperation op = m_wait as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            Coroutine other = m_wait as Coroutine;
            if (other != null)
            {
                return other.m_done || other.m_stopped;
            }
            return true;
        }

        /// <summary>Runs the coroutine to its next yield; an exception ends it and is logged.</summary>
        internal void Step()
        {
            while (m_stack.Count > 0 && !m_stopped)
            {
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_done = true;
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = current;
                m_yieldFrame = Time.frameCount;
                m_yieldedAtEnd = EngineLoop.s_endOfFrame;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    m_resumeTime = Time.time + seconds.m_seconds;
                }
                return;
            }
            m_done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A wait the coroutine repeats each frame while keepWaiting is true.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    /// <summary>
    /// A load that finishes later (a scene load at the end of the frame) or at once.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;

        public bool isDone
        {
            get { return m_isDone; }
        }
    }
}

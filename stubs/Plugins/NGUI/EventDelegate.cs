// Stand-in for NGUI, written for this project from its callers: not the library's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback kept in NGUI's event lists (onClick, onChange, onFinished...): either a delegate or
/// a target and the name of one of its methods. One-shot entries leave the list after they run.
/// The target and method name are serialized, so a copied prefab's entry calls
/// the copy's component.
/// </summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>
    /// A value a named method is called with: the object it is bound to.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
    }

    public bool oneShot;

    private Callback mCallback;
    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;
    [SerializeField] private Parameter[] mParameters;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCallback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = mTarget != null ? call.Method.Name : null;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    /// <summary>
    /// The named method's parameters, to bind; each is made unbound on first use.
    /// </summary>
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                mParameters = new Parameter[mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetParameters().Length];
                for (int i = 0; i < mParameters.Length; i++)
                {
                    mParameters[i] = new Parameter();
                }
            }
            return mParameters;
        }
    }

    /// <summary>
    /// Runs the callback; a named method is looked up on its target, public or not. A method
    /// that takes parameters gets the objects they are bound to, and an empty value for each
    /// left unbound, as NGUI gives them.
    /// </summary>
    public bool Execute()
    {
        if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo method = mTarget.GetType().GetMethod(mMethodName, flags, null, Type.EmptyTypes, null);
            if (method != null)
            {
                mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
            }
            else if ((method = mTarget.GetType().GetMethod(mMethodName, flags)) != null)
            {
                MonoBehaviour target = mTarget;
                object[] values = new object[method.GetParameters().Length];
                for (int i = 0; mParameters != null && i < mParameters.Length; i++)
                {
                    values[i] = mParameters[i].obj;
                }
                mCallback = () => method.Invoke(target, values);
            }
        }
        if (mCallback == null)
        {
            return false;
        }
        mCallback();
        return true;
    }

    private bool Matches(Callback call)
    {
        return mCallback != null && mCallback.Equals(call);
    }

    /// <summary>
    /// Runs every entry in order; entries that remove themselves or others while running are
    /// handled, and one-shot entries are removed after running.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            if (i >= list.Count || list[i] != del)
            {
                continue;
            }
            if (del.oneShot)
            {
                list.RemoveAt(i);
                continue;
            }
            ++i;
        }
    }

    /// <summary>
    /// Replaces the list's content with the one callback.
    /// </summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    /// <summary>
    /// Adds the callback unless the list already holds it.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
        {
            return null;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Matches(callback))
            {
                return list[i];
            }
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return false;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Matches(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}

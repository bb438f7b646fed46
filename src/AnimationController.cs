using System;
using System.Collections.Generic;
using System.Globalization;
using Rules;
using UnityEngine;

/// <summary>
/// Sets the inputs (parameters) of the character's animator. A rule's or a status's animation
/// variable is set at once, or, when its timing waits for the animator's next state, at the end
/// of the frame (the engine here runs no animator states). A variable a status set is put back to
/// the value it replaced when the status ends.
/// </summary>
public class AnimationController : MonoBehaviour
{
    private Dictionary<string, object> m_inputs = new Dictionary<string, object>();
    private Dictionary<AnimationVar, object> m_replaced = new Dictionary<AnimationVar, object>();
    private List<AnimationVar> m_queued = new List<AnimationVar>();

    public void ForceInput<T>(string name, T value)
    {
        SetInput(name, value);
    }

    public void QueueAnimatorInputs(AnimationVar animationVar)
    {
        if (animationVar.timing == AnimvarTiming.IMMEDIATE)
        {
            SetInput(animationVar.name, Parse(animationVar.value));
        }
        else
        {
            m_queued.Add(animationVar);
        }
    }

    public void ProcessAnimationVar(AnimationVar animationVar)
    {
        object replaced;
        m_inputs.TryGetValue(animationVar.name, out replaced);
        m_replaced[animationVar] = replaced;
        QueueAnimatorInputs(animationVar);
    }

    public void RevertAnimationVar(AnimationVar animationVar)
    {
        object replaced;
        if (m_replaced.TryGetValue(animationVar, out replaced))
        {
            m_replaced.Remove(animationVar);
            m_queued.Remove(animationVar);
            object value = Parse(animationVar.value);
            if (replaced == null && value != null)
            {
                replaced = Activator.CreateInstance(value.GetType());
            }
            SetInput(animationVar.name, replaced);
        }
    }

    public void LateUpdate()
    {
        if (m_queued.Count > 0)
        {
            List<AnimationVar> queued = m_queued;
            m_queued = new List<AnimationVar>();
            foreach (AnimationVar animationVar in queued)
            {
                SetInput(animationVar.name, Parse(animationVar.value));
            }
        }
    }

    private void SetInput(string name, object value)
    {
        if (value == null)
        {
            return;
        }

        m_inputs[name] = value;
        Animator animator = GetComponentInChildren<Animator>();
        if (animator == null)
        {
            return;
        }

        if (value is bool)
        {
            animator.SetBool(name, (bool)value);
        }
        else if (value is int)
        {
            animator.SetInteger(name, (int)value);
        }
        else
        {
            animator.SetFloat(name, Convert.ToSingle(value));
        }
    }

    /// <summary>
    /// A variable's value as the animator input it sets: "true"/"false", a whole number or a
    /// decimal one; null for anything else.
    /// </summary>
    private static object Parse(string value)
    {
        bool b;
        int i;
        float f;
        if (bool.TryParse(value, out b))
        {
            return b;
        }
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
        {
            return i;
        }
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return f;
        }
        return null;
    }
}

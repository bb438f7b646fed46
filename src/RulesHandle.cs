using common.x;
using Rules;
using UnityEngine;

/// <summary>
/// Gives a game object its rules state (a RulesMixin), runs the mixin's clock each frame and
/// fires rules events on it. While IsActive is false, events are not fired.
/// </summary>
public class RulesHandle : MonoBehaviour
{
    protected RulesMixin m_rulesMixin = new RulesMixin(new XDictionary<int, float>(16, 1.4));

    public bool IsActive { get; set; } = true;

    public RulesMixin RulesMixin
    {
        get { return m_rulesMixin; }
    }

    public void ResetRulesMixin()
    {
        m_rulesMixin = new RulesMixin(new XDictionary<int, float>(16, 1.4));
    }

    /// <summary>
    /// The source defaults to this object and the target to the source.
    /// </summary>
    public void FireEvent(string eventName, object source = null, object target = null)
    {
        if (!IsActive)
            return;
        if (source == null)
            source = gameObject;
        m_rulesMixin.OnEvent(eventName, source, target ?? source);
    }

    public void FireEventWithArg(string eventName, object source, object target, string variableName, float value)
    {
        if (IsActive)
            m_rulesMixin.OnEventArg(eventName, source, target, variableName, value);
    }

    /// <summary>
    /// Runs one event of rules that are not on the mixin (a screen's or a popup's), from this
    /// object.
    /// </summary>
    public void FireEventOnRuleList(string eventName, EventRules rules)
    {
        if (IsActive && rules != null)
        {
            RuleContext context = new RuleContext(gameObject);
            context.eventName = eventName;
            rules.ExecuteEvent(eventName, gameObject, gameObject, context, null);
        }
    }

    public void Update()
    {
        m_rulesMixin.Update(Time.deltaTime);
    }
}

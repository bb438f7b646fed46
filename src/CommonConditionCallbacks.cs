using System.Collections.Generic;
using Rules;

/// <summary>
/// The rules engine's own conditions, registered before the game's
/// (RulesSystemCallbacks.ConditionCallbacks). Each status condition adds the statuses it finds,
/// so the rule's status affect can act on them.
/// </summary>
public static class CommonConditionCallbacks
{
    public static IConditionCallback[] callbacks =
    {
        new HasStatus(),
        new HasStatusWithTag(),
        new Modifier(),
        new Random(),
    };

    /// <summary>
    /// The number of statuses named value on the target.
    /// </summary>
    public class HasStatus : IConditionCallback
    {
        public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
        {
            int before = foundStatus.Count;
            RulesManager.instance.callbacks.GetRulesMixin(conditionTarget).FindStatuses(condition.value, foundStatus);
            return foundStatus.Count - before;
        }
    }

    /// <summary>
    /// The number of statuses tagged value on the target.
    /// </summary>
    public class HasStatusWithTag : IConditionCallback
    {
        public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
        {
            List<StatusInstance> tagged = null;
            RulesManager.instance.callbacks.GetRulesMixin(conditionTarget).HasStatusWithTag(condition.value, ref tagged);
            foundStatus.AddRange(tagged);
            return tagged.Count;
        }
    }

    /// <summary>
    /// The target's modifier named by value (a ModifierType name).
    /// </summary>
    public class Modifier : IConditionCallback
    {
        public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
        {
            ModifierType type = (ModifierType)System.Enum.Parse(typeof(ModifierType), condition.value);
            return RulesManager.instance.callbacks.GetRulesMixin(conditionTarget).GetModifier(type);
        }
    }

    /// <summary>
    /// A number from 0 to 1, drawn each time.
    /// </summary>
    public class Random : IConditionCallback
    {
        public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
        {
            return RulesManager.random.Range(0.0f, 1.0f);
        }
    }
}

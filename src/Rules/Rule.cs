/*
 * Defines rules and runs them. A rule's Execute checks its conditions and picks its targets,
 * either directly through Pick or through search callbacks that start from the picked object. For
 * each target it fires the affect trigger, adds statuses, applies its status affect to the
 * statuses the conditions found, runs a named affect callback, spawns objects, and recurses into
 * nested rules with no event. One RuleContext is shared down the whole chain: statusInstance is
 * swapped per rule and restored in finally, and foundStatus is reset by every rule. EventRules
 * groups rules by event name lazily and dispatches them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TalviNia;

namespace Rules
{
    /// <summary>
    /// Names the affect callback a rule runs (a class in the affect table) in value.
    /// </summary>
    public class AffectType
    {
        /// <summary>
        /// Empty means no affect callback runs.
        /// </summary>
        public string value = string.Empty;
    }

    /// <summary>
    /// What one run of rules knows: the object the chain started from, the event, the status the
    /// running rule belongs to, the statuses its conditions found, and named event arguments.
    /// </summary>
    public class RuleContext
    {
        /// <summary>
        /// The object the run started from; the one-argument Execute and ExecuteEventFromSource
        /// both set it to the source.
        /// </summary>
        public object origin;
        public string eventName = string.Empty;
        /// <summary>
        /// Execute sets it for the duration of one rule and restores the caller's value afterwards.
        /// </summary>
        public StatusInstance statusInstance;
        /// <summary>
        /// Filled by conditions and cleared at the start of every Rule.Execute. After nested rules
        /// run, it holds their finds, which is why Execute copies it first.
        /// </summary>
        public List<StatusInstance> foundStatus = new List<StatusInstance>();
        /// <summary>
        /// Created on first SetVariable; until then every lookup returns null, as it does for an
        /// unset name.
        /// </summary>
        private Dictionary<string, object> variables;

        public RuleContext(object origin)
        {
            this.origin = origin;
        }

        public object GetVariable(string variableName)
        {
            object value = null;
            if (variables != null)
                variables.TryGetValue(variableName, out value);
            return value;
        }

        public void SetVariable(string variableName, object value)
        {
            if (variables == null)
                variables = new Dictionary<string, object>();
            variables[variableName] = value;
        }
    }

    /// <summary>
    /// A rule: on its event, if its conditions pass, it picks its targets (its target type, or its
    /// searches) and gives each one its statuses, its status affect, its affect callback, its
    /// spawned objects and its effects, then runs its nested rules that have no event.
    /// </summary>
    public class Rule : NamedResource
    {
        /// <summary>
        /// Empty means the rule runs whenever its parent rule runs, through ExecuteEvent with the
        /// empty name.
        /// </summary>
        public string eventName = string.Empty;
        /// <summary>
        /// Who the rule acts on when it has no searches, and where the searches start when it has
        /// some.
        /// </summary>
        public TargetType target;

        [XmlElement("search")]
        public List<Search> searches = new List<Search>();

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();

        public AffectType affectType = new AffectType();
        /// <summary>
        /// Passed to the trigger, affect and spawn callbacks. Status affects use it as seconds or,
        /// truncated to int, as a status value.
        /// </summary>
        public float affectValue;
        /// <summary>
        /// Event name that STATUS_EVENT runs on the affected status's own rules.
        /// </summary>
        public string valueStr = string.Empty;
        public float radius;

        [XmlElement("data")]
        public KeyValueData data = new KeyValueData("rule", "data");

        public Tags tags = new Tags();

        /// <summary>
        /// NONE skips the per-status step entirely.
        /// </summary>
        public StatusAffect statusAffect;

        [XmlElement("status")]
        public List<Status> statusList = new List<Status>();

        [XmlElement("spawnObject")]
        public List<Object> spawnObjectList = new List<Object>();

        [XmlElement("popup")]
        public List<PopupDesc> popups = new List<PopupDesc>();

        [XmlElement("vfxtrigger")]
        public List<VFXTrigger> vfxtriggers = new List<VFXTrigger>();

        [XmlElement("sfxtrigger")]
        public List<SFXTrigger> sfxtriggers = new List<SFXTrigger>();

        [XmlElement("animationVar")]
        public List<AnimationVar> animationVars = new List<AnimationVar>();

        public AnimationVar deathAnimation;

        /// <summary>
        /// Nested rules; those with no eventName run on each target after every other step.
        /// </summary>
        public EventRules rules = new EventRules();

        /// <summary>
        /// Entry point with a fresh context whose origin is the source, and with no owning status.
        /// </summary>
        public void Execute(object source, object target)
        {
            Execute(source, target, new RuleContext(source), null);
        }

        /// <summary>
        /// Runs the rule once; returns false when its conditions stop it.
        /// </summary>
        public bool Execute(object source, object target, RuleContext context, StatusInstance from)
        {
            IGameCallbacks callbacks = RulesManager.instance.callbacks;
            // The caller's status is saved so the finally block puts it back even when a callback
            // throws. Enclosing rules rely on this to see their own status again.
            StatusInstance previous = context.statusInstance;
            context.statusInstance = from;
            // Cleared before the conditions run, so an earlier rule's finds aren't taken as this
            // rule's.
            context.foundStatus.Clear();
            try
            {
                // Conditions add the statuses they match to foundStatus through the ref.
                if (!conditions.Evaluate(name, source, target, context, ref context.foundStatus))
                    return false;

                // Copied because nested rules below clear and refill context.foundStatus. When the
                // conditions found none but the rule runs from a status, that status is the one
                // affected. For example, a status's own rule with RESET_STATUS_DURATION refreshes
                // that status.
                List<StatusInstance> affected = new List<StatusInstance>(context.foundStatus);
                if (affected.Count == 0 && from != null)
                    affected.Add(from);

                List<object> targets = GetTargets(source, target, from);
                for (int i = 0; i < targets.Count; i++)
                {
                    object t = targets[i];
                    // Null targets, such as a PARENT pick with no creator, are skipped.
                    if (t == null)
                        continue;
                    callbacks.TriggerAffect(source, t, affectValue, context, this);
                    if (statusList.Count > 0)
                    {
                        RulesMixin mixin = callbacks.GetRulesMixin(t);
                        for (int s = 0; s < statusList.Count; s++)
                            mixin.AddStatus(statusList[s], source, t, from != null ? from.level : -1);
                    }
                    for (int s = 0; s < affected.Count && statusAffect != StatusAffect.NONE; s++)
                        ApplyStatusAffect(affected[s], source, t, context);
                    if (!string.IsNullOrEmpty(affectType.value))
                    {
                        // Looked up for every target; a missing name reports an error each time,
                        // and the target's remaining steps still run.
                        IAffectCallback affect = RulesManager.instance.RulesAffectCallbacks.Get(affectType.value);
                        if (affect != null)
                            affect.Execute(source, t, affectValue, context, this);
                        else
                            callbacks.Error(string.Format("rule {0}: no affect {1}", name, affectType.value));
                    }
                    for (int s = 0; s < spawnObjectList.Count; s++)
                        callbacks.SpawnObject(source, t, affectValue, context, this, spawnObjectList[s]);
                    // Nested rules get the same context and from status, with this target as their
                    // target.
                    rules.ExecuteEvent(string.Empty, source, t, context, from);
                }
                return true;
            }
            finally
            {
                context.statusInstance = previous;
            }
        }

        /// <summary>
        /// With no searches, the single picked object is the only target. Otherwise each search
        /// adds to one pooled list starting from the picked object, and the last argument is true
        /// only for the first search. An unknown search type is reported and skipped. Items are
        /// copied out before using disposes the pooled list.
        /// </summary>
        private List<object> GetTargets(object source, object target, StatusInstance from)
        {
            List<object> targets = new List<object>();
            object picked = Pick(this.target, source, target, from);
            if (searches.Count == 0)
            {
                targets.Add(picked);
                return targets;
            }
            using (RulesSystemCallbacks.ObjectList found = RulesSystemCallbacks.ObjectList.pool.Create())
            {
                for (int i = 0; i < searches.Count; i++)
                {
                    ISearchCallback search = RulesManager.instance.SearchCallbacks.Get(searches[i].type);
                    if (search == null)
                    {
                        RulesManager.instance.callbacks.Error(string.Format("rule {0}: no search {1}", name, searches[i].type));
                        continue;
                    }
                    search.Evaluate(searches[i], picked, found, i == 0);
                }
                targets.AddRange(found.list);
            }
            return targets;
        }

        /// <summary>
        /// SELF is the source, STATUS_CREATOR the caster of the running status, and CALLER that
        /// status's target; the last two fall back to the source when no status runs.
        /// INSTANCE_CONTROLLER asks the callbacks about the target, and PARENT about the source.
        /// Any other value returns the target.
        /// </summary>
        public static object Pick(TargetType type, object source, object target, StatusInstance from)
        {
            IGameCallbacks callbacks = RulesManager.instance.callbacks;
            switch (type)
            {
                case TargetType.SELF: return source;
                case TargetType.STATUS_CREATOR: return from != null ? from.caster : source;
                case TargetType.INSTANCE_CONTROLLER: return callbacks.GetInstanceController(target);
                case TargetType.PARENT: return callbacks.GetCreator(source);
                case TargetType.CALLER: return from != null ? from.target : source;
                default: return target;
            }
        }

        /// <summary>
        /// Times are in the owner's elapsed seconds. With now at 12 and affectValue 3,
        /// SET_STATUS_COOLDOWN makes the next cooldown 15, while INC_STATUS_COOLDOWN adds 3 to
        /// whatever it was. RESET_STATUS_DURATION leaves statuses without a positive duration
        /// alone. EXPIRE_STATUS sets the expiry to now instead of removing the status.
        /// </summary>
        private void ApplyStatusAffect(StatusInstance si, object source, object target, RuleContext context)
        {
            RulesMixin owner = si.owner;
            float now = owner.totalElapsedTimeInSeconds;
            switch (statusAffect)
            {
                case StatusAffect.RESET_STATUS_DURATION:
                    if (si.status.duration > 0.0f)
                        si.expiryTime = now + si.status.duration;
                    break;
                case StatusAffect.INC_STATUS_DURATION: si.expiryTime += affectValue; break;
                case StatusAffect.RESET_STATUS_COOLDOWN: si.cooldownTimerNext = now + si.status.cooldown; break;
                case StatusAffect.INC_STATUS_COOLDOWN: si.cooldownTimerNext += affectValue; break;
                case StatusAffect.SET_STATUS_COOLDOWN: si.cooldownTimerNext = now + affectValue; break;
                // Runs valueStr on the status's own rules, with the status's target as source and
                // this rule's target as target.
                case StatusAffect.STATUS_EVENT: si.status.ruleList.ExecuteEvent(valueStr, si.target, target, context, si); break;
                case StatusAffect.EXPIRE_STATUS: si.expiryTime = now; break;
                case StatusAffect.REMOVE_STATUS: owner.RemoveStatus(si); break;
                // Value affects truncate affectValue to int, so 2.9 sets or adds 2.
                case StatusAffect.SET_STATUS_VALUE: si.runtimeValue = (int)affectValue; break;
                case StatusAffect.INC_STATUS_VALUE: si.runtimeValue += (int)affectValue; break;
                case StatusAffect.COPY_STATUS:
                case StatusAffect.MOVE_STATUS:
                    // COPY and MOVE add the same status, caster and level to the target's mixin;
                    // MOVE then removes the status from its old owner.
                    RulesManager.instance.callbacks.GetRulesMixin(target).AddStatus(si.status, si.caster, target, si.level);
                    if (statusAffect == StatusAffect.MOVE_STATUS)
                        owner.RemoveStatus(si);
                    break;
            }
            // Only value changes are reported here; timing changes are not.
            if (statusAffect == StatusAffect.SET_STATUS_VALUE || statusAffect == StatusAffect.INC_STATUS_VALUE)
                RulesManager.instance.callbacks.OnStatusUpdated(owner, si);
        }

        /// <summary>
        /// Appends descriptions from the rule's own statuses first, then from its nested rules, to
        /// the caller's list.
        /// </summary>
        public void GetRulesLocDescriptions(object target, int level, List<string> descriptions)
        {
            for (int i = 0; i < statusList.Count; i++)
                statusList[i].GetRulesLocDescriptions(level, descriptions);
            rules.GetRulesLocDescriptions(target, level, descriptions);
        }
    }

    /// <summary>
    /// The rules of one event.
    /// </summary>
    public class RuleList
    {
        public List<Rule> Rules = new List<Rule>();
    }

    /// <summary>
    /// A record's rules, grouped by event name when first asked for; a rule with no event is under
    /// the empty name and runs whenever the rules are run with no event.
    /// </summary>
    public class EventRules
    {
        [XmlElement("rule")]
        public List<Rule> rules = new List<Rule>();

        /// <summary>
        /// Derived from rules and never serialized; a deep copy leaves it null, so the copy
        /// regroups its own rules.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, RuleList> byEventName;

        /// <summary>
        /// Built once, on first read, keeping each group in list order. For example, rules with
        /// events "hit", "" and "hit" give a "hit" group holding the first and third, and a ""
        /// group holding the second. Rules added to the list after that are not grouped in.
        /// </summary>
        public Dictionary<string, RuleList> rulesByEventName
        {
            get
            {
                if (byEventName == null)
                {
                    byEventName = new Dictionary<string, RuleList>();
                    for (int i = 0; i < rules.Count; i++)
                    {
                        RuleList list;
                        if (!byEventName.TryGetValue(rules[i].eventName, out list))
                        {
                            list = new RuleList();
                            byEventName[rules[i].eventName] = list;
                        }
                        list.Rules.Add(rules[i]);
                    }
                }
                return byEventName;
            }
        }

        public void ExecuteEvent(string eventName, object source, object target, RuleContext context, StatusInstance from)
        {
            RuleList list;
            // The Count check avoids building the map for records with no rules; an event with no
            // rules does nothing.
            if (rules.Count == 0 || !rulesByEventName.TryGetValue(eventName, out list))
                return;
            for (int i = 0; i < list.Rules.Count; i++)
            {
                // Every rule gets its turn; a false result from one rule's conditions doesn't stop
                // the rest.
                list.Rules[i].Execute(source, target, context, from);
            }
        }

        public void ExecuteEventFromSource(string eventName, object source)
        {
            // The source is also the target and the origin, with no running status.
            ExecuteEvent(eventName, source, source, new RuleContext(source), null);
        }

        public void GetRulesLocDescriptions(object target, int level, List<string> descriptions)
        {
            for (int i = 0; i < rules.Count; i++)
                rules[i].GetRulesLocDescriptions(target, level, descriptions);
        }
    }
}

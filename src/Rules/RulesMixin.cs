/*
 * Holds the rules state of one game object: a base modifier table, a list of timed status
 * instances, and definitions whose rule lists react to named events. AddStatus applies group
 * exclusivity and the status's combine mode before adding. Adding and removing report to the
 * callbacks held by RulesManager.instance, so RulesManager.Init must have run first. Event
 * dispatch and Update walk snapshots of the status list, so rules that add or remove statuses
 * mid-event do not disturb the loop.
 */
using System.Collections.Generic;
using common.x;

namespace Rules
{
    /// <summary>
    /// The rules state of one object: its statuses, their modifiers over its base modifiers, and
    /// its object definitions. An event runs the rules of each definition and of each status;
    /// Update moves the clock on and ends the statuses whose time is up.
    /// </summary>
    public class RulesMixin
    {
        /// <summary>
        /// Event names run against a status's own rule list when it is added, removed or expires.
        /// </summary>
        public const string STATUS_ADDED = "status_added";
        public const string STATUS_REMOVED = "status_removed";
        public const string STATUS_EXPIRED = "status_expired";

        public List<Object> ObjectDefinitions = new List<Object>();
        /// <summary>
        /// Advanced only by Update; start and expiry times of statuses are measured on this clock.
        /// </summary>
        public float totalElapsedTimeInSeconds;

        private XDictionary<int, float> modifiers;
        private List<StatusInstance> statuses = new List<StatusInstance>();

        public RulesMixin(XDictionary<int, float> modifiers)
        {
            this.modifiers = modifiers;
        }

        public StatusInstance AddStatus(Status status, object caster, object target, int level = -1)
        {
            IGameCallbacks callbacks = RulesManager.instance.callbacks;
            if (status == null)
            {
                callbacks.Error("AddStatus called without a status");
                return null;
            }
            // The default of -1 takes the level the game reports for the target.
            if (level < 0)
                level = callbacks.GetLevel(target);

            StatusInstance existing = null;
            // Scans backward so RemoveStatus can drop entries without skipping any. With several
            // matches, existing ends as the lowest-index one.
            for (int i = statuses.Count - 1; i >= 0; i--)
            {
                StatusInstance si = statuses[i];
                // A match by identity or by a non-empty name wins over the group test, so a
                // same-named status is never removed as a group member.
                if (si.status == status || (status.name.Length > 0 && si.status.name == status.name))
                    existing = si;
                else if (!string.IsNullOrEmpty(status.group) && si.status.group == status.group)
                    RemoveStatus(si);
            }

            // With no existing match, or with combine NONE, a new instance is always added
            // alongside any old one.
            if (existing != null && status.combine != StatusCombine.NONE)
            {
                Combine(existing, level);
                callbacks.OnStatusUpdated(this, existing);
                return existing;
            }

            StatusInstance instance = new StatusInstance(status, caster, target, level, totalElapsedTimeInSeconds);
            instance.owner = this;
            statuses.Add(instance);
            // The game hears of the new status before its added rules run.
            callbacks.OnStatusAdded(this, instance);
            RunStatusEvent(instance, STATUS_ADDED);
            return instance;
        }

        private void Combine(StatusInstance si, int level)
        {
            Status status = si.status;
            // A duration of zero or less never expires. For example, at clock 10 with duration 5
            // the expiry is 15.
            float expiry = status.duration > 0.0f ? totalElapsedTimeInSeconds + status.duration : float.MaxValue;
            // The status value is truncated to an int before combining.
            int value = (int)status.value;
            switch (status.combine)
            {
                case StatusCombine.REPLACE:
                    // REPLACE resets expiry and level but leaves runtimeValue as it was.
                    si.expiryTime = expiry;
                    si.level = level;
                    break;
                case StatusCombine.MAX:
                    // For example, an existing expiry of 12 and a new one of 15 give 15.
                    si.expiryTime = System.Math.Max(si.expiryTime, expiry);
                    si.runtimeValue = System.Math.Max(si.runtimeValue, value);
                    si.level = System.Math.Max(si.level, level);
                    break;
                case StatusCombine.MIN:
                    si.expiryTime = System.Math.Min(si.expiryTime, expiry);
                    si.runtimeValue = System.Math.Min(si.runtimeValue, value);
                    si.level = System.Math.Min(si.level, level);
                    break;
                case StatusCombine.SUM:
                    if (status.duration > 0.0f)
                        si.expiryTime += status.duration;
                    si.runtimeValue += value;
                    break;
            }
        }

        /// <summary>
        /// Takes the status off at once. silent skips the status's own removal rules, for a status
        /// that is about to be put back.
        /// </summary>
        public void RemoveStatus(StatusInstance si, bool silent = false)
        {
            // Removing an instance that is already removed or not in this list does nothing and
            // fires no callbacks.
            if (si == null || si.isRemoved || !statuses.Remove(si))
                return;
            // Marked so snapshot loops in Update and OnEvent skip it.
            si.isRemoved = true;
            RulesManager.instance.callbacks.OnStatusRemoved(this, si);
            if (!silent)
                RunStatusEvent(si, STATUS_REMOVED);
        }

        private void RunStatusEvent(StatusInstance si, string eventName)
        {
            RuleContext context = new RuleContext(si.target);
            context.eventName = eventName;
            // Status events use the target as both source and target, and pass the instance so
            // rules can act on it.
            si.status.ruleList.ExecuteEvent(eventName, si.target, si.target, context, si);
        }

        public void Update(float deltaTime)
        {
            totalElapsedTimeInSeconds += deltaTime;
            StatusInstance[] current = statuses.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                StatusInstance si = current[i];
                // A status removed by an earlier one's expiry rules in this same pass is skipped.
                if (!si.isRemoved && totalElapsedTimeInSeconds >= si.expiryTime)
                {
                    // The expired rules run while the status still counts in GetModifier;
                    // RemoveStatus then runs its removed rules too, so an expiring status gets
                    // both events, expired first.
                    RunStatusEvent(si, STATUS_EXPIRED);
                    RemoveStatus(si);
                }
            }
        }

        public void OnEvent(string eventName, object source, object target, RuleContext context = null)
        {
            if (context == null)
                context = new RuleContext(source);
            // Overwrites the event name of any context passed in.
            context.eventName = eventName;
            for (int i = 0; i < ObjectDefinitions.Count; i++)
            {
                // Definition rules run before any status rules and get no status instance.
                ObjectDefinitions[i].ruleList.ExecuteEvent(eventName, source, target, context, null);
            }
            StatusInstance[] current = statuses.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                // Statuses removed by earlier rules in this event are skipped; ones added during
                // it are not in the snapshot and miss it.
                if (!current[i].isRemoved)
                    current[i].status.ruleList.ExecuteEvent(eventName, source, target, context, current[i]);
            }
        }

        public void OnEventArg(string eventName, object source, object target, string variableName, float value)
        {
            RuleContext context = new RuleContext(source);
            context.SetVariable(variableName, value);
            OnEvent(eventName, source, target, context);
        }

        public float GetModifier(ModifierType type)
        {
            float result;
            // The base value from the table. Each status then adds its modifier for its own level,
            // so a base of 2 with statuses giving 1 and 0.5 yields 3.5.
            modifiers.TryGetValue((int)type, out result);
            for (int i = 0; i < statuses.Count; i++)
            {
                result += statuses[i].status.GetModifier(type, statuses[i].level);
            }
            return result;
        }

        public bool HasStatusWithTag(string tag)
        {
            List<StatusInstance> found = null;
            // A null list lets the other overload make a throwaway one.
            return HasStatusWithTag(tag, ref found);
        }

        /// <summary>
        /// found is cleared and filled with the statuses that have the tag.
        /// </summary>
        public bool HasStatusWithTag(string tag, ref List<StatusInstance> found)
        {
            // A list passed in is reused and cleared rather than reallocated.
            if (found == null)
                found = new List<StatusInstance>();
            found.Clear();
            for (int i = 0; i < statuses.Count; i++)
            {
                if (statuses[i].status.tags.Contains(tag))
                    found.Add(statuses[i]);
            }
            return found.Count > 0;
        }

        /// <summary>
        /// The statuses on the object named statusName, oldest first.
        /// </summary>
        public void FindStatuses(string statusName, List<StatusInstance> found)
        {
            // found is not cleared, so matches are appended to whatever it already holds.
            for (int i = 0; i < statuses.Count; i++)
            {
                if (statuses[i].status.name == statusName)
                    found.Add(statuses[i]);
            }
        }
    }
}

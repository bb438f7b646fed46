/*
 * Keeps loaded rule records in per-type registries keyed by the hash of their name, so that
 * lookups by name and by id land in the same tables. Registering a loaded file files each
 * top-level list item under its own type and every base type. It then walks public fields by
 * reflection to file the named records found inside them. Init must run before any lookup or
 * GetRulesMixin call, since instance and callbacks are set only there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GARLETOR;

namespace Rules
{
    /// <summary>
    /// Holds the rules data read by XMLReader, found by type and name or id (the Jenkins96 hash of
    /// the name), and the game's callback tables. A record is also found under each base type,
    /// after the records of that exact type.
    /// </summary>
    public class RulesManager
    {
        public static string RULES_DATA_DIRECTORY = "Data";
        public static RulesManager instance;
        /// <summary>
        /// Shared by all rules code and seeded from the tick count, so each run gets a different
        /// sequence.
        /// </summary>
        public static GARLETORRandom random = new GARLETORRandom(Environment.TickCount);

        /// <summary>
        /// Set only by Init; every lookup failure is reported through its Error method.
        /// </summary>
        public IGameCallbacks callbacks;
        public CallbackableTable<IAffectCallback> RulesAffectCallbacks;
        public CallbackableTable<ISearchCallback> SearchCallbacks;
        public CallbackableTable<IConditionCallback> ConditionCallbacks;
        public EaseLibrary EaseFunctionCallbacks;
        public List<string> SoundEffectCallbackNames;
        public List<string> SoundAlterCallbackNames;

        public IGameCallbacks GameCallbacks
        {
            get { return callbacks; }
        }

        private class Registry
        {
            /// <summary>
            /// Records whose exact type is this registry's type, keyed by name hash.
            /// </summary>
            public Dictionary<int, object> byID = new Dictionary<int, object>();
            /// <summary>
            /// Records of types derived from this registry's type, kept apart so an exact-type
            /// record is found first.
            /// </summary>
            public Dictionary<int, object> inheritedByID = new Dictionary<int, object>();
            /// <summary>
            /// Every record filed under this type in registration order, named or not, including
            /// derived ones.
            /// </summary>
            public List<object> all = new List<object>();
        }

        /// <summary>
        /// One entry for each type in a registered record's hierarchy, up to but not including
        /// object.
        /// </summary>
        private Dictionary<Type, Registry> registries = new Dictionary<Type, Registry>();

        public static RulesManager Instance()
        {
            return instance;
        }

        /// <summary>
        /// Replaces any earlier instance, so all registries filled before are dropped.
        /// </summary>
        public static void Init(IGameCallbacks callbacks)
        {
            instance = new RulesManager();
            instance.callbacks = callbacks;
        }

        public static RulesMixin GetRulesMixin(object target)
        {
            return instance.callbacks.GetRulesMixin(target);
        }

        public T GetByName<T>(string name, bool errorIfMissing = true) where T : class
        {
            // A null or empty name returns null before any hashing, with an error only when
            // errorIfMissing is set.
            if (string.IsNullOrEmpty(name))
            {
                if (errorIfMissing)
                    callbacks.Error(string.Format("GetByName<{0}> called without a name", typeof(T).Name));
                return null;
            }
            T result = Find<T>(Jenkins96.GetHash(name));
            if (result == null && errorIfMissing)
                callbacks.Error(string.Format("no {0} named {1}", typeof(T).Name, name));
            return result;
        }

        /// <summary>
        /// Unlike the generic overload, this always reports a miss and does not check for an empty
        /// name first.
        /// </summary>
        public object GetByName(string name, Type type)
        {
            object result = Find(type, Jenkins96.GetHash(name));
            if (result == null)
                callbacks.Error(string.Format("no {0} named {1}", type.Name, name));
            return result;
        }

        public T GetByID<T>(long id, bool errorIfMissing = true) where T : class
        {
            // Ids are stored as int hashes, so the cast keeps only the low 32 bits of the given
            // id.
            T result = Find<T>((int)id);
            if (result == null && errorIfMissing)
                callbacks.Error(string.Format("no {0} with id {1}", typeof(T).Name, id));
            return result;
        }

        public List<T> GetAllOfType<T>()
        {
            // A new list each call, so the caller may change it; empty when nothing of the type
            // was ever registered.
            List<T> result = new List<T>();
            Registry registry;
            if (registries.TryGetValue(typeof(T), out registry))
            {
                for (int i = 0; i < registry.all.Count; i++)
                    result.Add((T)registry.all[i]);
            }
            return result;
        }

        private T Find<T>(int id) where T : class
        {
            return Find(typeof(T), id) as T;
        }

        private object Find(Type type, int id)
        {
            Registry registry;
            object record;
            // byID is tried before inheritedByID, so when a base type and a derived type share a
            // name, a lookup by the base type gets the base record.
            if (registries.TryGetValue(type, out registry) && (registry.byID.TryGetValue(id, out record) || registry.inheritedByID.TryGetValue(id, out record)))
                return record;
            return null;
        }

        /// <summary>
        /// Registers every record of a loaded file: first the top-level records of each list, then
        /// any named record held inside them (rules, tuning parts) that is not already known.
        /// </summary>
        public void Register(GameDataTypes data)
        {
            // The container itself is filed first, under its own type.
            Register(data, true);
            List<object> records = new List<object>();
            foreach (FieldInfo field in typeof(GameDataTypes).GetFields())
            {
                // Each public field is expected to hold a list or a ConditionList; a field that is
                // neither is skipped.
                IEnumerable list = ConditionListItems(field.GetValue(data));
                if (list == null)
                    continue;
                foreach (object record in list)
                {
                    records.Add(record);
                    Register(record, true);
                }
            }

            // One set for the whole walk, so a record reached from several top-level records is
            // walked once and reference cycles end.
            HashSet<object> visited = new HashSet<object>();
            for (int i = 0; i < records.Count; i++)
            {
                // Nested records are filed only after all top-level ones, so a nested record never
                // displaces a top-level record with the same name.
                RegisterNested(records[i], visited);
            }
        }

        private static IEnumerable ConditionListItems(object value)
        {
            ConditionList conditions = value as ConditionList;
            // A ConditionList is unwrapped to its inner conditions.
            return conditions != null ? conditions.conditions : value as IEnumerable;
        }

        public void Register(object record, bool topLevel)
        {
            NamedResource named = record as NamedResource;
            // The id is always recomputed from a non-empty name; unnamed records keep whatever id
            // they had and are never put in byID.
            if (named != null && !string.IsNullOrEmpty(named.name))
                named.id = Jenkins96.GetHash(named.name);

            // Walks from the exact type up through each base type, so a record of type C deriving
            // from B is filed under both C and B.
            for (Type type = record.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                Registry registry;
                if (!registries.TryGetValue(type, out registry))
                {
                    registry = new Registry();
                    registries[type] = registry;
                }
                if (named != null && !string.IsNullOrEmpty(named.name))
                {
                    // The exact type's registry takes the record in byID; every ancestor's takes
                    // it in inheritedByID.
                    Dictionary<int, object> byID = type == record.GetType() ? registry.byID : registry.inheritedByID;
                    object old;
                    if (byID.TryGetValue(named.id, out old))
                    {
                        // For a nested duplicate the walk stops here. The record is left out of
                        // this type's list and all higher ones, though lower types already hold
                        // it.
                        if (!topLevel)
                            break;
                        // A top-level duplicate replaces the old record, and the old one is taken
                        // out of the list so it does not appear twice.
                        registry.all.Remove(old);
                    }
                    byID[named.id] = record;
                }
                // Unnamed records reach here too, so they are listed but can't be found by name.
                registry.all.Add(record);
            }
        }

        private void RegisterNested(object record, HashSet<object> visited)
        {
            // Add returns false when the record was already seen, which ends the walk there.
            if (!visited.Add(record))
                return;
            foreach (FieldInfo field in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only class-typed fields other than strings and engine objects are followed;
                // value-type fields are skipped.
                if (!IsRecordType(field.FieldType))
                    continue;
                object value = field.GetValue(record);
                if (value == null)
                    continue;
                IEnumerable list = value as IEnumerable;
                if (list != null && !(value is string))
                {
                    foreach (object item in list)
                    {
                        // Each item is checked by its own runtime type, since the field type may
                        // be a list.
                        if (item != null && IsRecordType(item.GetType()))
                            RegisterChild(item, visited);
                    }
                }
                else
                {
                    RegisterChild(value, visited);
                }
            }
        }

        private void RegisterChild(object child, HashSet<object> visited)
        {
            if (visited.Contains(child))
                return;
            NamedResource named = child as NamedResource;
            // Unnamed children are not filed but are still walked, so named records below them are
            // found.
            if (named != null && !string.IsNullOrEmpty(named.name))
                Register(child, false);
            RegisterNested(child, visited);
        }

        private static bool IsRecordType(Type type)
        {
            // Engine objects are excluded so the walk does not descend into scene or asset
            // objects.
            return type.IsClass && type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(type);
        }
    }
}

/*
 * Reflects a type's wire members once into an ordered list, an exact name table, a
 * case-insensitive name table and a list of [DefaultValue] defaults, kept in a static cache behind
 * a lock. Json's encoder walks Members in order, and its binder uses Find, ApplyDefaults, TypeOf,
 * GetValue and SetValue. The static helpers treat every member as either a property or a field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace common.x.tinyjson
{
    /// <summary>
    /// The wire members of one type, found once and cached: public fields and the properties with a
    /// public getter and a setter, named on the wire as in C#. Looking a name up is exact first,
    /// then ignoring case.
    /// </summary>
    public class NameLookup
    {
        /// <summary>
        /// The cache is shared by all threads and only touched inside the lock in For. Each entry
        /// is filled completely in its constructor and not changed afterwards.
        /// </summary>
        static readonly Dictionary<Type, NameLookup> cache = new Dictionary<Type, NameLookup>();

        public readonly List<MemberInfo> Members = new List<MemberInfo>();
        readonly Dictionary<string, MemberInfo> byName = new Dictionary<string, MemberInfo>(StringComparer.Ordinal);
        readonly Dictionary<string, MemberInfo> byNameIgnoreCase = new Dictionary<string, MemberInfo>(StringComparer.OrdinalIgnoreCase);
        readonly List<KeyValuePair<MemberInfo, object>> defaults = new List<KeyValuePair<MemberInfo, object>>();

        NameLookup(Type type)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped. The getter must be public, but the setter may be private,
                // so properties with a private set are still read and written.
                if (p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod(true) != null)
                {
                    Add(p);
                }
            }
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Readonly fields and fields marked [NonSerialized] are left out, both when
                // writing and when reading.
                if (!f.IsInitOnly && !f.IsNotSerialized)
                {
                    Add(f);
                }
            }
        }

        void Add(MemberInfo m)
        {
            // A member hidden with 'new' comes after the one hiding it; the most derived wins.
            if (byName.ContainsKey(m.Name))
            {
                return;
            }
            Members.Add(m);
            byName[m.Name] = m;
            // Of members whose names differ only in case, the first one added answers a
            // case-insensitive lookup. With a property Id and a field ID, "id" finds the property,
            // because properties are added before fields.
            if (!byNameIgnoreCase.ContainsKey(m.Name))
            {
                byNameIgnoreCase[m.Name] = m;
            }
            // The attribute's value is stored as given and converted to the member's type only
            // when ApplyDefaults runs.
            DefaultValueAttribute d = (DefaultValueAttribute)Attribute.GetCustomAttribute(m, typeof(DefaultValueAttribute));
            if (d != null)
            {
                defaults.Add(new KeyValuePair<MemberInfo, object>(m, d.Value));
            }
        }

        public static NameLookup For(Type type)
        {
            lock (cache)
            {
                NameLookup lookup;
                if (!cache.TryGetValue(type, out lookup))
                {
                    lookup = new NameLookup(type);
                    cache[type] = lookup;
                }
                return lookup;
            }
        }

        public MemberInfo Find(string name)
        {
            MemberInfo m;
            // Trying the exact table first means a name that matches one member exactly is never
            // taken by a case-only variant.
            if (byName.TryGetValue(name, out m) || byNameIgnoreCase.TryGetValue(name, out m))
            {
                return m;
            }
            return null;
        }

        public static Type TypeOf(MemberInfo m)
        {
            PropertyInfo p = m as PropertyInfo;
            return p != null ? p.PropertyType : ((FieldInfo)m).FieldType;
        }

        public static object GetValue(MemberInfo m, object target)
        {
            PropertyInfo p = m as PropertyInfo;
            return p != null ? p.GetValue(target, null) : ((FieldInfo)m).GetValue(target);
        }

        public static void SetValue(MemberInfo m, object target, object value)
        {
            PropertyInfo p = m as PropertyInfo;
            if (p != null)
            {
                p.SetValue(target, value, null);
            }
            else
            {
                ((FieldInfo)m).SetValue(target, value);
            }
        }

        /// <summary>
        /// Gives each member marked [DefaultValue] its default, for keys the text leaves out.
        /// </summary>
        public void ApplyDefaults(object target)
        {
            foreach (KeyValuePair<MemberInfo, object> d in defaults)
            {
                // The attribute value goes through Json.Convert, so [DefaultValue(5)] on a long
                // member stores 5L through ChangeType.
                SetValue(d.Key, target, Json.Convert(d.Value, TypeOf(d.Key)));
            }
        }
    }
}

/*
 * Caches reflection data per Type in a lazily created singleton, so each type is reflected once.
 * GetTypeEntry builds a TypeEntry on first request and returns the same one afterwards. Each entry
 * wraps fields and properties as MemberEntry and groups public methods by name as lists of
 * MethodEntry. Enum names are parsed with Enum.Parse and remembered per enum type and exact
 * string.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

/// <summary>
/// Describes types for the data reader, once per type: the public fields and properties a record
/// can set (by name), the public methods (by name, for Add and TrimExcess on containers), the
/// type's attributes, whether it is read as a primitive value, and whether a record of it can be
/// made. Also turns enum names to values and back.
/// </summary>
public class ReflectionCache
{
    /// <summary>
    /// Tags for the value types read directly from text; every other type is NOTPRIMITIVE.
    /// </summary>
    public enum PrimitiveType
    {
        NOTPRIMITIVE,
        INT,
        BOOL,
        FLOAT,
        DOUBLE,
        STRING,
        ENUM,
        UINT32,
        INT64,
        UINT64
    }

    /// <summary>
    /// Wraps either a field or a property, never both, so callers get and set values the same way.
    /// </summary>
    public class MemberEntry
    {
        public string name;
        public Type type;
        public PrimitiveType primitiveType;
        private FieldInfo m_field;
        private PropertyInfo m_property;

        public MemberEntry(FieldInfo field)
        {
            m_field = field;
            name = field.Name;
            type = field.FieldType;
            primitiveType = GetPrimitiveType(type);
        }

        public MemberEntry(PropertyInfo property)
        {
            m_property = property;
            name = property.Name;
            type = property.PropertyType;
            primitiveType = GetPrimitiveType(type);
        }

        /// <summary>
        /// Whichever of the two is set, used for attribute lookups.
        /// </summary>
        private MemberInfo Member
        {
            get { return m_field != null ? (MemberInfo)m_field : m_property; }
        }

        public object GetValue(object target)
        {
            // Properties are read with no index arguments; TypeEntry keeps only unindexed ones.
            return m_field != null ? m_field.GetValue(target) : m_property.GetValue(target, null);
        }

        public void SetValue(object target, object value)
        {
            if (m_field != null)
            {
                m_field.SetValue(target, value);
            }
            else
            {
                m_property.SetValue(target, value, null);
            }
        }

        public T GetAttribute<T>() where T : Attribute
        {
            // Null when the member lacks the attribute; Attribute.GetCustomAttribute throws when
            // more than one is applied.
            return (T)Attribute.GetCustomAttribute(Member, typeof(T));
        }

        /// <summary>
        /// Every attribute of T on the member, or an empty list when there are none.
        /// </summary>
        public List<T> GetAttributes<T>() where T : Attribute
        {
            List<T> result = new List<T>();
            foreach (Attribute attribute in Attribute.GetCustomAttributes(Member, typeof(T)))
            {
                result.Add((T)attribute);
            }
            return result;
        }
    }

    /// <summary>
    /// One overload of a public method, with its parameters read once at construction.
    /// </summary>
    public class MethodEntry
    {
        public MethodInfo method;
        public ParameterInfo[] parameterInfo;

        public MethodEntry(MethodInfo method)
        {
            this.method = method;
            parameterInfo = method.GetParameters();
        }

        public object Invoke(object target, object[] parameters)
        {
            return method.Invoke(target, parameters);
        }
    }

    public class TypeEntry
    {
        public Type type;
        public string name;
        public PrimitiveType primitiveType;
        /// <summary>
        /// members keeps the order reflection returns; membersByName holds the same entries keyed
        /// by exact, case-sensitive name.
        /// </summary>
        public List<MemberEntry> members = new List<MemberEntry>();
        public Dictionary<string, MemberEntry> membersByName = new Dictionary<string, MemberEntry>();
        /// <summary>
        /// Overloads share a name, hence a list per name.
        /// </summary>
        public Dictionary<string, List<MethodEntry>> methodsByName = new Dictionary<string, List<MethodEntry>>();

        /// <summary>
        /// Makes a new record of the type; null for primitive values and for types that can't be
        /// made without arguments.
        /// </summary>
        public Func<object> InvokeDefaultConstructor;

        public TypeEntry(Type type)
        {
            this.type = type;
            name = type.Name;
            primitiveType = GetPrimitiveType(type);

            // Fields are added first, so a property whose name a field already took is skipped.
            // Indexers are skipped too, since they need arguments to read or set.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Add(new MemberEntry(field));
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0 && !membersByName.ContainsKey(property.Name))
                {
                    Add(new MemberEntry(property));
                }
            }
            // Includes inherited public methods, such as Add and TrimExcess on List<T> and
            // object's ToString.
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                List<MethodEntry> entries;
                if (!methodsByName.TryGetValue(method.Name, out entries))
                {
                    entries = new List<MethodEntry>();
                    methodsByName[method.Name] = entries;
                }
                entries.Add(new MethodEntry(method));
            }

            // Value types qualify even though GetConstructor finds no parameterless constructor
            // for structs. Abstract types and interfaces can't be instantiated, and primitives are
            // read as values rather than made.
            if (primitiveType == PrimitiveType.NOTPRIMITIVE && !type.IsAbstract && !type.IsInterface
                && (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null))
            {
                // The lambda captures type, so each call returns a new instance.
                InvokeDefaultConstructor = () => Activator.CreateInstance(type);
            }
        }

        private void Add(MemberEntry member)
        {
            members.Add(member);
            // Indexer assignment rather than Add, so a repeated name overwrites instead of
            // throwing.
            membersByName[member.name] = member;
        }

        public T GetAttribute<T>() where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(type, typeof(T));
        }
    }

    private static ReflectionCache s_instance;

    /// <summary>
    /// A shared zero-length array; being empty, it can be handed out repeatedly.
    /// </summary>
    public static readonly object[] EmptyObjectArray = new object[0];

    private Dictionary<Type, TypeEntry> m_typeEntries = new Dictionary<Type, TypeEntry>();
    private Dictionary<Type, Dictionary<string, object>> m_enumValues = new Dictionary<Type, Dictionary<string, object>>();

    public static ReflectionCache Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new ReflectionCache();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Members and methods are reflected once per type; later calls return the stored entry.
    /// </summary>
    public TypeEntry GetTypeEntry(Type type)
    {
        TypeEntry entry;
        if (!m_typeEntries.TryGetValue(type, out entry))
        {
            entry = new TypeEntry(type);
            m_typeEntries[type] = entry;
        }
        return entry;
    }

    /// <summary>
    /// The enum value named s (a comma list for flags), or null when s names none.
    /// </summary>
    public object StringToEnum(Type enumType, string s)
    {
        Dictionary<string, object> values;
        if (!m_enumValues.TryGetValue(enumType, out values))
        {
            values = new Dictionary<string, object>();
            m_enumValues[enumType] = values;
        }
        object value;
        // Keyed by the exact string, so "A" and "A, B" are separate entries. A name that fails to
        // parse is not stored and is parsed again on each call. A null s throws from TryGetValue.
        if (!values.TryGetValue(s, out value))
        {
            try
            {
                value = Enum.Parse(enumType, s);
            }
            catch (ArgumentException)
            {
                return null;
            }
            values[s] = value;
        }
        return value;
    }

    /// <summary>
    /// Typed form that throws instead of returning null.
    /// </summary>
    public T StringToEnum<T>(string s)
    {
        object value = StringToEnum(typeof(T), s);
        if (value == null)
        {
            throw new ArgumentException(string.Format("{0} is not a value of {1}", s, typeof(T).Name));
        }
        return (T)value;
    }

    public string EnumToString<T>(T value)
    {
        // Enum ToString gives the member name, a comma list for a flags combination, or the number
        // for an undefined value.
        return value.ToString();
    }

    /// <summary>
    /// The type's name as C# writes it, for messages: List&lt;Status&gt;, int[].
    /// </summary>
    public static string GetFriendlyTypeName(Type type)
    {
        // Arrays recurse on the element type, so a jagged int array gives Int32[][].
        if (type.IsArray)
        {
            return GetFriendlyTypeName(type.GetElementType()) + "[]";
        }
        if (!type.IsGenericType)
        {
            return type.Name;
        }
        // Generic names carry a backtick and arity, such as Dictionary`2. The part before the
        // backtick is kept and the arguments are named recursively, giving Dictionary<String,
        // List<Int32>>.
        StringBuilder sb = new StringBuilder(type.Name.Substring(0, type.Name.IndexOf('`')));
        sb.Append('<');
        Type[] arguments = type.GetGenericArguments();
        for (int i = 0; i < arguments.Length; i++)
        {
            if (i > 0)
            {
                sb.Append(", ");
            }
            sb.Append(GetFriendlyTypeName(arguments[i]));
        }
        sb.Append('>');
        return sb.ToString();
    }

    /// <summary>
    /// Enum is tested first; types outside this list, such as short, byte and decimal, come out
    /// NOTPRIMITIVE.
    /// </summary>
    private static PrimitiveType GetPrimitiveType(Type type)
    {
        if (type.IsEnum) return PrimitiveType.ENUM;
        if (type == typeof(int)) return PrimitiveType.INT;
        if (type == typeof(bool)) return PrimitiveType.BOOL;
        if (type == typeof(float)) return PrimitiveType.FLOAT;
        if (type == typeof(double)) return PrimitiveType.DOUBLE;
        if (type == typeof(string)) return PrimitiveType.STRING;
        if (type == typeof(uint)) return PrimitiveType.UINT32;
        if (type == typeof(long)) return PrimitiveType.INT64;
        if (type == typeof(ulong)) return PrimitiveType.UINT64;
        return PrimitiveType.NOTPRIMITIVE;
    }
}

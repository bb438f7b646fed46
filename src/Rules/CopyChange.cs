/*
 * Applies copy-change records to loaded rule data. Execute finds the GameDataTypes list whose
 * XmlElement name matches element, looks the source up through RulesManager, and deep-copies it
 * when a new name is given. It then applies each Change along a dotted field path and registers
 * the result. Scalar members are replaced or combined arithmetically; list members get items
 * added, removed or cleared, with record items resolved by name. Errors go to the RulesManager
 * callbacks; a bad element ends the whole copy-change, and a bad member skips only that change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

namespace Rules
{
    /// <summary>
    /// Marks a GameDataTypes list whose records a CopyChange may not copy or change.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class NoCopyChangeAttribute : Attribute
    {
    }

    /// <summary>
    /// A record made from another one: &lt;copyChange element="wargear" source="a" name="b"&gt;
    /// copies record a of that element, names the copy b and applies its changes. With no name,
    /// or the source's own name, record a itself is changed. count counts the copy-changes read,
    /// which XMLReader tallies per file.
    /// </summary>
    public class CopyChange
    {
        /// <summary>
        /// Static and only ever incremented in the constructor, so every instance the serializer
        /// creates is counted.
        /// </summary>
        public static int count;

        public string element = string.Empty;
        public string source = string.Empty;
        public string name = string.Empty;

        /// <summary>
        /// Each change child element becomes one Change, and they are applied in document order.
        /// </summary>
        [XmlElement("change")]
        public List<Change> changes = new List<Change>();

        /// <summary>
        /// One change to a member of the copy: member is a field path such as "cashprice" or
        /// "icon.path"; value is parsed as the member's type, or as a comma list for a collection.
        /// </summary>
        public class Change
        {
            public string member = string.Empty;
            /// <summary>
            /// For scalars, operation alone decides. For lists, operation picks clear, remove or
            /// add, and collectionOperation REPLACE empties the list before adding.
            /// </summary>
            public CopyChangeOperation operation;
            public CopyChangeCollectionOperation collectionOperation;
            public string value = string.Empty;
        }

        public CopyChange()
        {
            count++;
        }

        /// <summary>
        /// Applies this copy-change into the given file's data and registers the result.
        /// </summary>
        public void Execute(GameDataTypes data)
        {
            FieldInfo listField = null;
            // The loop doesn't stop at a match, so if two fields shared an element name, the last
            // one GetFields returns would win.
            foreach (FieldInfo field in typeof(GameDataTypes).GetFields())
            {
                XmlElementAttribute xmlElement = (XmlElementAttribute)Attribute.GetCustomAttribute(field, typeof(XmlElementAttribute));
                if (xmlElement != null && xmlElement.ElementName == element)
                    listField = field;
            }
            // Unknown element names and lists marked NoCopyChange end the whole copy-change with
            // one error.
            if (listField == null || Attribute.IsDefined(listField, typeof(NoCopyChangeAttribute)))
            {
                Error("element {0} can't be copy-changed", element);
                return;
            }

            IList list = listField.GetValue(data) as IList;
            // The list's single generic argument is the record type used for the name lookup.
            Type recordType = list.GetType().GetGenericArguments()[0];
            NamedResource original = RulesManager.instance.GetByName(source, recordType) as NamedResource;
            // An unknown source ends the copy-change with no error reported here.
            if (original == null)
                return;

            NamedResource record = original;
            // An empty name or the source's own name changes the original in place. Any other name
            // adds a deep copy to this file's list, leaving the original untouched.
            if (!string.IsNullOrEmpty(name) && name != source)
            {
                record = (NamedResource)DeepCopy(original);
                record.name = name;
                list.Add(record);
            }
            for (int i = 0; i < changes.Count; i++)
            {
                Apply(record, changes[i]);
            }
            // Registered after every change is applied, so the registration carries the final
            // values.
            RulesManager.instance.Register(record, true);
        }

        private static void Error(string format, params object[] args)
        {
            RulesManager.instance.callbacks.Error("CopyChange: " + string.Format(format, args));
        }

        /// <summary>
        /// Walks the dotted path through public fields only; properties aren't followed. For
        /// example, "icon.path" reads the record's icon field, then sets path on that object. A
        /// missing step or a null value along the way gives the same no-member error.
        /// </summary>
        private void Apply(object record, Change change)
        {
            string[] path = change.member.Split('.');
            object owner = record;
            for (int i = 0; i < path.Length - 1 && owner != null; i++)
            {
                FieldInfo step = owner.GetType().GetField(path[i]);
                owner = step != null ? step.GetValue(owner) : null;
            }
            FieldInfo field = owner != null ? owner.GetType().GetField(path[path.Length - 1]) : null;
            if (field == null)
            {
                Error("{0} has no member {1}", name, change.member);
                return;
            }

            object current = field.GetValue(owner);
            // Any IList member is changed item by item rather than replaced, whatever the
            // operation.
            IList collection = current as IList;
            if (collection != null)
            {
                ChangeCollection(collection, field.FieldType.GetGenericArguments()[0], change);
                return;
            }
            if (change.operation == CopyChangeOperation.CLEAR)
            {
                // CLEAR resets to the type's default: 0, false or a zeroed struct for value types,
                // and null for references.
                field.SetValue(owner, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                return;
            }
            // Text parses with the invariant culture, so "1.5" always means one and a half; enums
            // parse by member name.
            object value = Parse(field.FieldType, change.value);
            // REPLACE stores the parsed value; every other operation combines it with the current
            // one.
            if (change.operation != CopyChangeOperation.REPLACE)
                value = Combine(current, value, change.operation);
            field.SetValue(owner, value);
        }

        /// <summary>
        /// For example, value "a, b" with REMOVE removes a and b, while with collectionOperation
        /// REPLACE the list becomes exactly a, b. Items that come out null are not added.
        /// </summary>
        private void ChangeCollection(IList collection, Type itemType, Change change)
        {
            if (change.operation == CopyChangeOperation.CLEAR || change.collectionOperation == CopyChangeCollectionOperation.REPLACE)
                collection.Clear();
            if (change.operation == CopyChangeOperation.CLEAR)
                return;
            foreach (string part in change.value.Split(','))
            {
                // Parts are trimmed, so spaces after the commas are allowed.
                object item = ParseItem(itemType, part.Trim());
                if (change.operation == CopyChangeOperation.REMOVE)
                    collection.Remove(item);
                else if (item != null)
                    collection.Add(item);
            }
        }

        private object ParseItem(Type itemType, string text)
        {
            // Record-typed items are looked up by name in RulesManager, so the list refers to the
            // registered records rather than copies.
            if (!typeof(NamedResource).IsAssignableFrom(itemType))
                return Parse(itemType, text);
            return RulesManager.instance.GetByName(text, itemType);
        }

        private static object Parse(Type type, string text)
        {
            // Enum.Parse and ChangeType throw on text they can't take, and nothing here catches
            // it, so a bad value stops the whole Execute.
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Booleans: SUB keeps a and not b, and every other operation ORs. Numbers go through
        /// double and back to the member's own type: int 10 MUL 1.5 gives 15.0, then 15. Int 7 DIV
        /// 2 gives 3.5, which ChangeType rounds to 4. An operation not in the switch leaves the
        /// current value.
        /// </summary>
        private static object Combine(object current, object value, CopyChangeOperation operation)
        {
            if (current is bool)
            {
                bool a = (bool)current, b = (bool)value;
                return operation == CopyChangeOperation.SUB ? a && !b : a || b;
            }
            double x = Convert.ToDouble(current, CultureInfo.InvariantCulture);
            double y = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            double result = x;
            switch (operation)
            {
                case CopyChangeOperation.ADD: result = x + y; break;
                case CopyChangeOperation.SUB: result = x - y; break;
                case CopyChangeOperation.MUL: result = x * y; break;
                case CopyChangeOperation.DIV: result = x / y; break;
            }
            return Convert.ChangeType(result, current.GetType(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// object.MemberwiseClone is protected, so it is fetched once by reflection to shallow-copy
        /// any object.
        /// </summary>
        private static MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Copies a record with everything it holds, so the copy can be changed on its own. Engine
        /// objects are shared, and [NonSerialized] caches are left empty to be rebuilt.
        /// </summary>
        public static object DeepCopy(object value)
        {
            // Strings, value types, engine objects and Type are returned as they are, shared
            // between the original and the copy.
            if (value == null || value is string || value.GetType().IsValueType || value is UnityEngine.Object || value is Type)
                return value;

            Type type = value.GetType();
            if (type.IsArray)
            {
                Array source = (Array)value;
                // Clone gives an array of the same type and length; each element is then replaced
                // with its own deep copy.
                Array copy = (Array)source.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(DeepCopy(source.GetValue(i)), i);
                return copy;
            }
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                // Needs a parameterless constructor; keys are shared and values are deep-copied.
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                    copy.Add(entry.Key, DeepCopy(entry.Value));
                return copy;
            }
            // Library collections in the matched namespaces, such as List<T> or HashSet<T>, are
            // rebuilt by calling Add with each deep-copied item. GetMethod looks for an Add whose
            // parameters are the type's generic arguments, such as Add(T).
            if (type.Namespace != null && (type.Namespace.StartsWith("System") || type.Namespace.StartsWith("common.x")) && value is IEnumerable)
            {
                object copy = Activator.CreateInstance(type);
                MethodInfo add = type.GetMethod("Add", type.GetGenericArguments());
                foreach (object item in (IEnumerable)value)
                    add.Invoke(copy, new object[] { DeepCopy(item) });
                return copy;
            }

            // Everything else is shallow-cloned first. Then every reference field declared on the
            // type or any base class is replaced, walking up the hierarchy.
            object clone = memberwiseClone.Invoke(value, null);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Value-type fields were already copied by the clone.
                    if (field.FieldType.IsValueType)
                        continue;
                    // [NonSerialized] reference fields are nulled. For example,
                    // EventRules.byEventName is left null in the copy and regrouped by its getter
                    // on next use.
                    if (field.IsNotSerialized)
                        field.SetValue(clone, null);
                    else
                        field.SetValue(clone, DeepCopy(field.GetValue(value)));
                }
            }
            return clone;
        }
    }
}

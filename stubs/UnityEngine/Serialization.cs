// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
// Adding components with their serialized fields as Unity's deserializer leaves them, and
// Instantiate's copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Adds components: a null public or [SerializeField] field gets what Unity's deserializer
    /// leaves there (strings "", arrays empty, lists and [Serializable] classes new), and a null
    /// GameObject, Transform or component field a blank placeholder child named after the field
    /// (missing scene wiring and art), to a small depth.
    /// </summary>
    internal static class Serialization
    {
        private const int PlaceholderDepth = 2;
        private const int ClassDepth = 5;

        public static Component AddComponent(GameObject go, Type type, int depth)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: can't add a component of type " + type);
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!require.m_Type0.IsAbstract && go.GetComponent(require.m_Type0) == null)
                {
                    AddComponent(go, require.m_Type0, depth);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            List<GameObject> placeholders = new List<GameObject>();
            EngineLoop.s_suspend++;
            try
            {
                if (type.Assembly != typeof(Object).Assembly)
                {
                    Fill(c, type, go, depth, 0, placeholders);
                }
            }
            finally
            {
                EngineLoop.s_suspend--;
            }
            foreach (GameObject placeholder in placeholders)
            {
                EngineLoop.ActivateTree(placeholder);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.Activate(mb);
            }
            return c;
        }

        public static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            go.m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && go.m_inScene)
            {
                EngineLoop.s_behaviours.Add(mb);
            }
        }

        /// <summary>Whether Unity serializes the field: public or [SerializeField], an instance
        /// field, not [NonSerialized], not readonly or const, not a delegate.</summary>
        public static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        /// <summary>The serialized fields of the type and its bases below the engine's types.</summary>
        public static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>A [Serializable] class of the game's or the engine's own (not a system type).</summary>
        public static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
                && !t.ContainsGenericParameters && t.Assembly != typeof(object).Assembly
                && (t.Namespace == null || !t.Namespace.StartsWith("System"))
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        public static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static void Fill(object target, Type type, GameObject owner, int depth, int classDepth, List<GameObject> placeholders)
        {
            foreach (FieldInfo f in Fields(type))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (value != null)
                {
                    if (IsSerializableClass(ft) && classDepth < ClassDepth)
                    {
                        Fill(value, value.GetType(), owner, depth, classDepth + 1, placeholders);
                    }
                    continue;
                }
                if (ft == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (ft.IsArray && ft.GetArrayRank() == 1)
                {
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (IsList(ft))
                {
                    f.SetValue(target, Activator.CreateInstance(ft));
                }
                else if (IsSerializableClass(ft) && classDepth < ClassDepth)
                {
                    object instance = Activator.CreateInstance(ft, true);
                    f.SetValue(target, instance);
                    Fill(instance, ft, owner, depth, classDepth + 1, placeholders);
                }
                else if (depth < PlaceholderDepth && IsPlaceholderType(ft))
                {
                    GameObject child = new GameObject(f.Name, owner.m_inScene);
                    child.m_transform.m_parent = owner.m_transform;
                    owner.m_transform.m_children.Add(child.m_transform);
                    placeholders.Add(child);
                    object placeholder = child;
                    if (ft == typeof(Transform))
                    {
                        placeholder = child.m_transform;
                    }
                    else if (ft != typeof(GameObject))
                    {
                        placeholder = AddComponent(child, ft, depth + 1);
                    }
                    f.SetValue(target, placeholder);
                }
            }
        }

        private static bool IsPlaceholderType(Type t)
        {
            return t == typeof(GameObject) || t == typeof(Transform)
                || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                    && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour));
        }
    }

    /// <summary>
    /// Instantiate: copies an object with its children and components. Serialized fields are
    /// copied as Unity copies them: references into the copied hierarchy point at the copies,
    /// arrays, lists and [Serializable] classes are copied, other references are shared.
    /// </summary>
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Pose pose)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).m_gameObject;
            }
            if (source == null)
            {
                return original.CloneObject();
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            Transform t = copy.m_transform;
            if (parent != null)
            {
                t.SetParent(parent, worldPositionStays);
            }
            if (pose != null)
            {
                t.position = pose.position;
                t.rotation = pose.rotation;
            }
            EngineLoop.ActivateTree(copy);
            return original is Component ? (Object)map[original] : copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, true);
            go.tag = source.tag;
            go.layer = source.layer;
            go.hideFlags = source.hideFlags;
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            Transform from = source.m_transform, to = go.m_transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed)
                {
                    continue;
                }
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)clone).m_enabled = b.m_enabled;
                }
                Serialization.Attach(go, clone);
                map[c] = clone;
            }
            foreach (Transform child in from.m_children)
            {
                if (!child.m_destroyed)
                {
                    GameObject childCopy = CloneTree(child.m_gameObject, map);
                    childCopy.m_transform.m_parent = to;
                    to.m_children.Add(childCopy.m_transform);
                }
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            Type type = from.GetType();
            if (type.Assembly == typeof(Object).Assembly || !typeof(MonoBehaviour).IsAssignableFrom(type))
            {
                // The engine's own components: all their state is copied.
                for (Type t = type; t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly)
                        {
                            f.SetValue(to, Copy(f.GetValue(from), map, 0));
                        }
                    }
                }
                return;
            }
            foreach (FieldInfo f in Serialization.Fields(type))
            {
                f.SetValue(to, Copy(f.GetValue(from), map, 0));
            }
        }

        private static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (depth > 7)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (Serialization.IsList(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(Copy(item, map, depth + 1));
                }
                return copy;
            }
            if (Serialization.IsSerializableClass(t))
            {
                object copy = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in t.Assembly == typeof(Object).Assembly ? t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) : Serialization.Fields(t))
                {
                    f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            // For a game script's dictionary field, Serialization.Fields lets it through and the
            // dictionary is copied here. Unity does not serialize dictionaries, so its clone keeps
            // what the field initializer gives, or null if there is none.
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null && t.IsGenericType)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[entry.Key] = Copy(entry.Value, map, depth + 1);
                }
                return copy;
            }
            return value;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
// The object model: Object (with Unity's "destroyed equals null"), GameObject, Component, Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// Provides the engine's object model: instance IDs from a shared counter, a destroyed flag
        /// that makes overloaded ==, != and bool treat an object as null, and GameObjects that own
        /// a transform and a component list and register with EngineLoop when they are in the
        /// scene. Component lookups walk that list, and child lookups recurse depth first, skipping
        /// destroyed components and, unless asked, inactive objects. Component methods forward to
        /// their GameObject, while destruction, cloning, component creation and searches are handed
        /// to EngineLoop, Cloner and Serialization.
        /// </summary>
        private static int s_nextId;

        private int m_id = ++s_nextId;
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_id;
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                EngineLoop.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// The allowDestroyingAssets argument is ignored here, so any object is destroyed at once.
        /// Unity instead refuses to destroy an asset unless this is true and logs an error.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsNull(obj))
            {
                EngineLoop.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.m_keep = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, false, new Pose(position, rotation));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, new Pose(position, rotation));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, new Pose(position, rotation));
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.FindObjects(type, true))
            {
                return o;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>
        /// The array is of the type asked for, as Unity's is, so callers may cast it to that type.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = EngineLoop.FindObjects(type, false);
            Object[] array = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(array);
            return array;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.FindObjects(typeof(T), false).ConvertAll(o => (T)o).ToArray();
        }

        /// <summary>A copy of this non-scene object (material, texture, ...) for Instantiate.</summary>
        internal virtual Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_id = ++s_nextId;
            copy.m_destroyed = false;
            copy.m_name = m_name + "(Clone)";
            return copy;
        }

        /// <summary>Called when the object is destroyed, after its messages.</summary>
        internal virtual void MarkDestroyed()
        {
            m_destroyed = true;
        }
    }

    /// <summary>
    /// A position and rotation given to Instantiate.
    /// </summary>
    internal class Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    /// <summary>
    /// An object in the scene: a transform, components, active state, tag and layer.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        /// <summary>False for an asset (a prefab loaded from Resources): it gets no messages.</summary>
        internal bool m_inScene;
        /// <summary>Kept across scene loads (DontDestroyOnLoad; set on the root).</summary>
        internal bool m_keep;
        private string m_tag = "Untagged";
        private int m_layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_inScene = inScene;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (inScene)
            {
                EngineLoop.s_objects.Add(this);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public string tag
        {
            get { return m_tag; }
            // Any string is accepted as a tag, and null becomes "Untagged". Unity throws for a tag
            // that is not defined in the project's tag list.
            set { m_tag = value ?? "Untagged"; }
        }

        public int layer
        {
            get { return m_layer; }
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_layer = value;
            }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_inScene || !m_activeSelf || m_destroyed)
                {
                    return false;
                }
                Transform parent = m_transform.m_parent;
                return parent == null || parent.m_gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            EngineLoop.ActiveChanged(this, wasActive);
        }

        public bool CompareTag(string tag)
        {
            // This is a plain string comparison, so a tag that is not defined simply gives false.
            // Unity reports an error for an undefined tag.
            return m_tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Serialization.AddComponent(this, componentType, 0);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
            {
                if (c.GetType().Name == type && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            Collect(typeof(T), false, true, results);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            Collect(type, false, true, list);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            Collect(type, true, includeInactive, list);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(typeof(T), true, includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(typeof(T), true, includeInactive, results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            Collect(type, true, includeInactive, list);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (t.m_gameObject.activeInHierarchy || !m_inScene)
                {
                    Component c = t.m_gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>Adds this object's components of the type (and, with children, its
        /// descendants', skipping inactive ones unless asked) to the list, depth first.</summary>
        private void Collect<T>(Type type, bool children, bool includeInactive, List<T> results)
        {
            if (!includeInactive && m_inScene && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    results.Add((T)(object)c);
                }
            }
            if (children)
            {
                foreach (Transform child in m_transform.m_children)
                {
                    child.m_gameObject.Collect(type, true, includeInactive, results);
                }
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls the method on every script of the object, disabled ones too; an
        /// inactive object gets no messages.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in activeInHierarchy ? m_components.ToArray() : new Component[0])
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed)
                {
                    received |= Messages.Send(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            return EngineLoop.FindByPath(name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here. Unity throws instead.
            return EngineLoop.s_objects.FindAll(go => !go.m_destroyed && go.activeInHierarchy && go.m_tag == tag).ToArray();
        }

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            foreach (Component c in m_components)
            {
                c.MarkDestroyed();
            }
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject == null ? null : m_gameObject.m_transform; }
        }

        public override string name
        {
            get { return m_gameObject == null ? base.name : m_gameObject.name; }
            set
            {
                if (m_gameObject == null)
                {
                    base.name = value;
                }
                else
                {
                    m_gameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            m_gameObject.GetComponents(results);
        }

        public Component[] GetComponents(Type type)
        {
            return m_gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return m_gameObject.GetComponentInChildren(type);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            m_gameObject.GetComponentsInChildren(includeInactive, results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }

        public Component GetComponentInParent(Type type)
        {
            return m_gameObject.GetComponentInParent(type);
        }

        public void SendMessage(string methodName)
        {
            m_gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            m_gameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            m_gameObject.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            m_gameObject.SendMessage(methodName, value, options);
        }
    }

    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && m_gameObject != null)
                {
                    if (value)
                    {
                        EngineLoop.Activate(mb);
                    }
                    else
                    {
                        EngineLoop.Deactivate(mb, false);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
        }
    }

    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}

// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
// The frame loop the host drives (EngineLoop is not Unity API), the input it holds, activation,
// destroys and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The engine's part for a headless host: runs frames, holds input for them, registers scene
    /// builders, and resets the engine between tests. Not Unity API.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>The fixed frame time.</summary>
        public const float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        private static readonly List<string> s_sceneNames = new List<string>();
        private static PendingLoad s_pendingLoad;
        private static bool s_loading;
        private static bool s_quitSent;
        /// <summary>While above zero, added components wait to be woken (scene building, field filling).</summary>
        internal static int s_suspend;
        /// <summary>Whether the end-of-frame coroutines are running.</summary>
        internal static bool s_endOfFrame;

        internal static float s_time;
        internal static float s_unscaledTime;
        internal static int s_frameCount;
        internal static float s_timeScale = 1f;
        internal static string s_loadedLevelName = "";
        internal static int s_loadedLevel = -1;

        /// <summary>A call asked for with MonoBehaviour.Invoke.</summary>
        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        private class PendingLoad
        {
            public string name;
            public bool additive;
            public AsyncOperation operation;
        }

        /// <summary>Whether Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Holds the key down through the next frame; a pad's buttons are keys from
        /// KeyCode.JoystickButton0 on. GetKeyDown answers it in the first frame it is held,
        /// GetKeyUp in the first frame after.</summary>
        public static void HoldKey(KeyCode key)
        {
            Input.s_keys.Add(key);
        }

        /// <summary>Holds the mouse button (0 the left) down through the next frame.</summary>
        public static void HoldMouseButton(int button)
        {
            Input.s_buttons.Add(button);
        }

        /// <summary>Holds the named axis at the value (-1 to 1) through the next frame.</summary>
        public static void HoldAxis(string name, float value)
        {
            Input.s_axes[name] = value;
        }

        /// <summary>The connected joysticks, by name, until the host says otherwise.</summary>
        public static void ConnectJoysticks(params string[] names)
        {
            Input.s_joystickNames = names;
        }

        /// <summary>Registers the builder that creates the root objects of the named scene.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_builders.ContainsKey(name))
            {
                s_sceneNames.Add(name);
            }
            s_builders[name] = build;
        }

        /// <summary>Destroys every object (kept ones too), clears pending work, time, input and
        /// the loaded scene; registered scenes stay. The data folder is read again when next needed.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            s_pendingLoad = null;
            s_loading = false;
            s_suspend = 0;
            s_time = 0f;
            s_unscaledTime = 0f;
            s_frameCount = 0;
            s_timeScale = 1f;
            s_loadedLevelName = "";
            s_loadedLevel = -1;
            s_quitSent = false;
            QuitRequested = false;
            Resources.Clear();
            PlayerPrefs.Clear();
            Application.ClearData();
            SceneManager.ClearHandlers();
            Input.Clear();
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
        }

        /// <summary>Runs one frame: Start, Update, Invokes, coroutines, LateUpdate, end-of-frame
        /// coroutines, then the destroys and any scene load asked for.</summary>
        public static void Frame()
        {
            // Time moves on by the fixed FrameTime every frame, scaled by s_time's time scale,
            // however long the frame takes on the clock; Unity instead advances Time.time by the
            // real duration of each frame.
            s_frameCount++;
            s_unscaledTime += FrameTime;
            s_time += FrameTime * s_timeScale;
            RunStarts();
            SendToStarted("Update");
            foreach (Invocation call in s_invokes.ToArray())
            {
                if (call.time <= s_time && s_invokes.Remove(call) && !Object.IsNull(call.target))
                {
                    Messages.Send(call.target, call.method, null);
                }
            }
            RunCoroutines(false);
            RunStarts();
            SendToStarted("LateUpdate");
            RunCoroutines(true);
            // Pending destroys run here, after LateUpdate and after the end-of-frame coroutines.
            // Unity destroys objects after the Update loop and before rendering, which is ahead of
            // WaitForEndOfFrame coroutines, so here an end-of-frame coroutine can still reach an
            // object destroyed earlier in the same frame.
            foreach (KeyValuePair<Object, float> entry in s_destroys.ToArray())
            {
                if (entry.Value <= s_time && s_destroys.Remove(entry))
                {
                    DestroyNow(entry.Key);
                }
            }
            if (QuitRequested && !s_quitSent)
            {
                s_quitSent = true;
                SendToAll("OnApplicationQuit", null);
            }
            if (s_pendingLoad != null)
            {
                PendingLoad load = s_pendingLoad;
                s_pendingLoad = null;
                // Every load, async ones included, runs whole at the end of the frame that asked
                // for it, and its AsyncOperation is done at once. Unity's LoadSceneAsync can
                // spread the load over several frames.
                Load(load);
            }
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (!mb.m_started && mb.m_onEnabled && !mb.m_destroyed)
                    {
                        mb.m_started = true;
                        any = true;
                        Messages.Send(mb, "Start", null);
                    }
                }
            }
        }

        /// <summary>Sends the message to the enabled scripts that have started.</summary>
        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started && mb.m_onEnabled && !mb.m_destroyed)
                {
                    Messages.Send(mb, message, null);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            s_endOfFrame = endOfFrame;
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && !c.m_stopped && c.Ready(endOfFrame))
                {
                    c.Step();
                }
            }
            s_coroutines.RemoveAll(c => c.m_done || c.m_stopped);
            s_endOfFrame = false;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            s_coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_coroutines)
            {
                if (c.m_owner == owner)
                {
                    c.m_stopped = true;
                }
            }
        }

        internal static void SendToAll(string message, object value)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                {
                    Messages.Send(mb, message, value);
                }
            }
        }

        /// <summary>Sends a message to the scripts of the object and its descendants.</summary>
        internal static void Broadcast(GameObject go, string message)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_awoken && !mb.m_destroyed)
                {
                    Messages.Send(mb, message, null);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                Broadcast(child.m_gameObject, message);
            }
        }

        /// <summary>Sends Awake (once) and OnEnable to the script if its object is active.</summary>
        internal static void Activate(MonoBehaviour mb)
        {
            if (s_suspend > 0 || mb.m_destroyed || !mb.m_gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Messages.Send(mb, "Awake", null);
            }
            if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            {
                mb.m_onEnabled = true;
                Messages.Send(mb, "OnEnable", null);
            }
        }

        /// <summary>Sends OnDisable to the script if it was enabled; deactivating its object
        /// also stops its coroutines.</summary>
        internal static void Deactivate(MonoBehaviour mb, bool objectInactive)
        {
            if (objectInactive)
            {
                StopCoroutines(mb);
            }
            if (mb.m_onEnabled)
            {
                mb.m_onEnabled = false;
                Messages.Send(mb, "OnDisable", null);
            }
        }

        /// <summary>Wakes the object and its active descendants, parents first.</summary>
        internal static void ActivateTree(GameObject go)
        {
            if (s_suspend > 0 || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Activate(mb);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                ActivateTree(child.m_gameObject);
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Deactivate(mb, true);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                DeactivateTree(child.m_gameObject);
            }
        }

        /// <summary>After an object's active state or parent changed: sends the messages if it
        /// became active or inactive in the hierarchy.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
            {
                ActivateTree(go);
            }
            else if (!now && wasActive)
            {
                DeactivateTree(go);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? s_time + delay : float.MinValue));
        }

        /// <summary>Destroys at once: OnDisable, then OnDestroy, for the object and its children.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                DeactivateTree(go);
                Broadcast(go, "OnDestroy");
                if (go.m_transform.m_parent != null)
                {
                    go.m_transform.m_parent.m_children.Remove(go.m_transform);
                }
                Forget(go);
            }
            else if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
            }
            else if (comp != null)
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    Deactivate(mb, true);
                    if (mb.m_awoken)
                    {
                        Messages.Send(mb, "OnDestroy", null);
                    }
                    Forget(mb);
                }
                if (comp.m_gameObject != null)
                {
                    comp.m_gameObject.m_components.Remove(comp);
                }
                comp.MarkDestroyed();
            }
            else
            {
                obj.MarkDestroyed();
            }
        }

        private static void Forget(GameObject go)
        {
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                Forget(child.m_gameObject);
            }
            foreach (Component c in go.m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Forget(mb);
                }
            }
            s_objects.Remove(go);
            go.MarkDestroyed();
        }

        private static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            s_behaviours.Remove(mb);
            s_invokes.RemoveAll(i => i.target == mb);
        }

        internal static List<Transform> Roots()
        {
            List<Transform> roots = new List<Transform>();
            foreach (GameObject go in s_objects)
            {
                if (go.m_transform.m_parent == null && !go.m_destroyed)
                {
                    roots.Add(go.m_transform);
                }
            }
            return roots;
        }

        /// <summary>Active objects (for GameObject) or the active objects' components of the type.</summary>
        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c) && !c.m_destroyed)
                    {
                        found.Add(c);
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }

        /// <summary>The first active object with the name, or with the path of names ("a/b";
        /// a leading '/' means the first name is a root).</summary>
        internal static GameObject FindByPath(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.m_transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.m_parent;
                    if (t == null || t.name != parts[i])
                    {
                        break;
                    }
                }
                if (i < 0 && (!rooted || t.m_parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        internal static bool IsLoading
        {
            get { return s_loading || s_pendingLoad != null; }
        }

        internal static int SceneIndex(string name)
        {
            return s_sceneNames.IndexOf(name);
        }

        /// <summary>Asks for a scene load at the end of the frame.</summary>
        internal static AsyncOperation RequestLoad(string name, bool additive)
        {
            s_pendingLoad = new PendingLoad { name = name, additive = additive, operation = new AsyncOperation() };
            return s_pendingLoad.operation;
        }

        private static void Load(PendingLoad load)
        {
            s_loading = true;
            if (!load.additive)
            {
                foreach (Transform root in Roots())
                {
                    if (!root.m_gameObject.m_keep)
                    {
                        DestroyNow(root.m_gameObject);
                    }
                }
                s_loadedLevelName = load.name;
                s_loadedLevel = SceneIndex(load.name);
            }
            Action build;
            if (s_builders.TryGetValue(load.name, out build))
            {
                s_suspend++;
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    s_suspend--;
                }
                foreach (Transform root in Roots())
                {
                    ActivateTree(root.m_gameObject);
                }
            }
            else
            {
                // A name with no builder still destroys the roots that are not kept and counts as
                // loaded, with only a warning. Unity refuses a scene that is not in the build,
                // logs an error and leaves the current scene in place.
                Debug.LogWarning("Scene '" + load.name + "' has no builder registered: it loads empty.");
            }
            s_loading = false;
            load.operation.m_isDone = true;
            SendToAll("OnLevelWasLoaded", SceneIndex(load.name));
            SceneManager.RaiseLoaded(new Scene(load.name), load.additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// A loaded scene, by name.
    /// </summary>
    public struct Scene
    {
        /// <summary>
        /// Here a scene carries only its name, while Unity's Scene also exposes other members such
        /// as its build index, path and loaded state.
        /// </summary>
        private readonly string m_name;

        internal Scene(string name)
        {
            m_name = name;
        }

        public string name
        {
            get { return m_name; }
        }
    }

    /// <summary>
    /// Scene loading events.
    /// </summary>
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(scene, mode);
            }
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
        }
    }
}

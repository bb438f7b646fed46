using UnityEngine;

/// <summary>
/// Base of the game's managers: one component of type T, reached through the static Instance.
/// Create makes it on a new game object of the current scene (a caller that wants it kept across
/// scene loads says so with DontDestroyOnLoad); one placed in a scene is found the first time
/// Instance is read. Instance is null while none exists, and Exists says so
/// without making one.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = (T)Object.FindObjectOfType(typeof(T));
            }
            return s_instance;
        }
    }

    public static bool Exists
    {
        get { return Instance != null; }
    }

    /// <summary>
    /// Returns the existing instance, or makes one on a game object named after the type.
    /// </summary>
    public static T Create()
    {
        if (Instance == null)
        {
            GameObject go = new GameObject(typeof(T).Name);
            s_instance = go.AddComponent<T>();
        }
        return s_instance;
    }

    /// <summary>
    /// Destroys the instance's game object; Instance reads null from now on.
    /// </summary>
    public static void Destroy()
    {
        if (s_instance != null)
        {
            Object.Destroy(s_instance.gameObject);
            s_instance = null;
        }
    }

    protected virtual void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}

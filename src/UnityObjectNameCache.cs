using System.Collections.Generic;

/// <summary>
/// Keeps the name of each engine object read through it, keyed by instance id, so that names
/// used in logs and lookups are read from the object once. Clear drops them all; the transition
/// between scenes does so, as the objects behind them go away.
/// </summary>
public static class UnityObjectNameCache
{
    private static Dictionary<int, string> s_names = new Dictionary<int, string>();

    public static string GetName(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            return "null";
        }
        string name;
        int id = obj.GetInstanceID();
        if (!s_names.TryGetValue(id, out name))
        {
            name = obj.name;
            s_names[id] = name;
        }
        return name;
    }

    public static void Clear()
    {
        s_names.Clear();
    }
}

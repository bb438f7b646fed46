using System.Collections.Generic;

/// <summary>
/// Rules callbacks found by their class name, which is the name the data uses. A later entry
/// replaces an earlier one of the same name, so the game's list overrides the common one.
/// </summary>
public class CallbackableTable<T> where T : class
{
    private Dictionary<string, T> byName = new Dictionary<string, T>();

    public CallbackableTable(List<T> callbacks)
    {
        for (int i = 0; i < callbacks.Count; i++)
        {
            byName[callbacks[i].GetType().Name] = callbacks[i];
        }
    }

    public T Get(string name)
    {
        T callback;
        byName.TryGetValue(name, out callback);
        return callback;
    }
}

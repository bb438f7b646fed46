using UnityEngine;

/// <summary>
/// The screen that runs a scene (landing, loading, gameplay): its RulesHandle, taken at Start,
/// carries the scene's rules statuses and events.
/// </summary>
[RequireComponent(typeof(RulesHandle))]
public class ScreenContext : UIScreen
{
    protected RulesHandle m_rulesHandle;

    public virtual void Start()
    {
        m_rulesHandle = GetComponent<RulesHandle>();
    }
}

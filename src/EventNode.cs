using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point along a scene node's path where rules events fire once per object passing it. dist is
/// its distance along the level and m_ID its number, both set by LevelManager.
/// </summary>
public class EventNode : MonoBehaviour
{
    public int m_ID;
    public float dist;

    private Dictionary<GameObject, List<string>> triggeredEvents = new Dictionary<GameObject, List<string>>();

    /// <summary>
    /// The scene node this event node is part of.
    /// </summary>
    public CommonSceneNode SceneNode
    {
        get { return gameObject.GetComponentInParents<CommonSceneNode>(); }
    }

    /// <summary>
    /// The events already fired here for an object; the caller adds to it.
    /// </summary>
    public List<string> GetTriggeredEventList(GameObject eventParent)
    {
        List<string> events;
        if (!triggeredEvents.TryGetValue(eventParent, out events))
        {
            events = new List<string>();
            triggeredEvents[eventParent] = events;
        }
        return events;
    }

    public void ClearTriggeredEventsByName(GameObject affected, string eventName)
    {
        GetTriggeredEventList(affected).RemoveAll(e => e == eventName);
    }
}

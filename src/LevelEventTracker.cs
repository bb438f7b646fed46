using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the events of a player's run through a level (inputs, jumps, checkpoints), each with an
/// id, its place on the level's distance line and its data, in order of distance. An event with
/// an id already recorded replaces it.
/// </summary>
public class LevelEventTracker : MonoBehaviour
{
    private class LevelEvent
    {
        public string id;
        public float progress;
        public Dictionary<string, object> metaData;
    }

    private List<LevelEvent> m_levelEvents = new List<LevelEvent>();

    public void AddLevelEvent(string id, float progress, Dictionary<string, object> metaData)
    {
        m_levelEvents.RemoveAll(e => e.id == id);
        int index = m_levelEvents.FindIndex(e => e.progress > progress);
        LevelEvent levelEvent = new LevelEvent { id = id, progress = progress, metaData = metaData };
        m_levelEvents.Insert(index < 0 ? m_levelEvents.Count : index, levelEvent);
    }
}

using System;
using System.Collections.Generic;
using Rules;
using UnityEngine;

/// <summary>
/// A stretch of level built from one prefab. The rules name it (IGameCallbacks.ReuseCommonNode,
/// EventNode.SceneNode); its members belong to the level code. Its lanes are the paths a
/// character can run along (lane 0 is the main path), each with the event nodes placed on it.
/// LevelManager pools the nodes, chains the active ones of a layer through m_prev and m_next, and
/// hands each its prefab group's spawn and camera policies (the camera policies are not kept:
/// nothing reads them).
/// </summary>
public class CommonSceneNode : MonoBehaviour
{
    /// <summary>
    /// An event node on a lane, at a percentage (0..100) of the lane's path.
    /// </summary>
    [Serializable]
    public class EventNodeData
    {
        public EventNode eventNode;
        public float splinePercentage;
    }

    [Serializable]
    public class LaneData
    {
        public Spline splinePath;
        public List<EventNodeData> eventNodes = new List<EventNodeData>();
    }

    public List<LaneData> m_laneData = new List<LaneData>();

    /// <summary>
    /// A camera of the prefab that follows an animation while a character runs this stretch.
    /// </summary>
    [NonSerialized]
    public GameObject AnimatedCamera;

    [NonSerialized]
    public CommonSceneNode m_next;
    [NonSerialized]
    public CommonSceneNode m_prev;
    [NonSerialized]
    public int m_index;
    [NonSerialized]
    public bool m_occupied;
    [NonSerialized]
    public Rules.PrefabGroupLayer m_layer;
    [NonSerialized]
    public PrefabGroup prefabGroupDef;
    [NonSerialized]
    public MusicTrigger musicTrigger;

    /// <summary>
    /// The level distance at which this stretch starts.
    /// </summary>
    [NonSerialized]
    public float DistanceValue;

    /// <summary>
    /// The collectables picked up here during this run, by name.
    /// </summary>
    public Dictionary<string, bool> collectables = new Dictionary<string, bool>();

    private List<SpawnPolicy> m_spawnPolicies = new List<SpawnPolicy>();

    public List<SpawnPolicy> SpawnPolicies
    {
        get { return m_spawnPolicies; }
    }

    public void SetSpawnPolicyList(List<SpawnPolicy> spawnPolicies)
    {
        m_spawnPolicies = spawnPolicies;
    }

    public void SetCameraPolicList(List<CameraPolicy> cameraPolicies)
    {
    }

    public int GetLaneCount()
    {
        return m_laneData.Count;
    }

    public LaneData GetLaneData(int index)
    {
        return index >= 0 && index < m_laneData.Count ? m_laneData[index] : null;
    }

    /// <summary>
    /// The start of the main path.
    /// </summary>
    public Transform GetFirstControlPoint()
    {
        Transform[] points = m_laneData[0].splinePath.m_controlPoints;
        return points[0];
    }

    /// <summary>
    /// The end of the main path, where the next stretch joins on.
    /// </summary>
    public Transform GetLastControlPoint()
    {
        Transform[] points = m_laneData[0].splinePath.m_controlPoints;
        return points[points.Length - 1];
    }

    /// <summary>
    /// Puts a character on this stretch.
    /// </summary>
    public virtual void AttachCharacter(GameObject character)
    {
    }

    /// <summary>
    /// A character landed on a platform of this stretch (collider is null when it was put here).
    /// </summary>
    public virtual void OnCharacterLand(PlatformCollider collider, GameObject other)
    {
    }

    /// <summary>
    /// Taken from the pool for another stretch of level.
    /// </summary>
    public void Reuse()
    {
        DistanceValue = 0.0f;
        collectables.Clear();
    }

    /// <summary>
    /// Returned to the pool: it no longer belongs to a prefab group.
    /// </summary>
    public void Recycle()
    {
        prefabGroupDef = null;
        musicTrigger = null;
        m_spawnPolicies = new List<SpawnPolicy>();
    }

    /// <summary>
    /// The level is about to place its collectables: none is picked up yet.
    /// </summary>
    public void ReadyToSetupCollectables()
    {
        collectables.Clear();
    }
}

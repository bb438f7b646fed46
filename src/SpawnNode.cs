using UnityEngine;

/// <summary>
/// A place in a level scene where a player spawns; a player spawn names it by its tag.
/// </summary>
public class SpawnNode : MonoBehaviour
{
    public string m_spawnTag = string.Empty;
}

using System.Collections.Generic;
using Rules;
using UnityEngine;

/// <summary>
/// A place in a stretch of level where characters appear when something triggers it (such as a
/// finished spawn wave): it spawns each character named in characterNames, on the given
/// allegiance, at the level's current level. It spawns once, unless forced to again.
/// </summary>
public class SpawnMarker : MonoBehaviour
{
    public string[] characterNames = new string[0];
    public AllegianceTeam allegiance = AllegianceTeam.Team2;

    private bool m_spawned;

    public List<GameObject> Spawn(bool force)
    {
        List<GameObject> spawned = new List<GameObject>();
        if (m_spawned && !force)
        {
            return spawned;
        }
        m_spawned = true;

        int level = LevelManager.Instance.CurrentLevel;
        foreach (string characterName in characterNames)
        {
            Rules.Object description = RulesManager.Instance().GetByName<Rules.Object>(characterName);
            if (description != null)
            {
                spawned.Add(Utilities.WorldObjectHelpers.SpawnCharacter(gameObject, description, gameObject, (uint)allegiance, level, level));
            }
        }
        return spawned;
    }
}

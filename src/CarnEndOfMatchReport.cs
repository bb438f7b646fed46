using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What a match reports to the server at its end (MatchEventRecorder builds it): the timed match
/// events, the kills by name and level, the rare kills, damage and kills by creature tag and
/// damage type, the boosts used and the pickups collected.
/// </summary>
[Serializable]
public class CarnEndOfMatchReport
{
    public int nodeId { get; set; }
    public bool missionCompleted { get; set; }
    public MatchEvent[] matchEvents { get; set; }
    public List<MatchKillReport> matchKills { get; set; }
    public List<RarityKill> rarityKills { get; set; }
    public Dictionary<string, Dictionary<string, DamageAndKill>> reportByCreatureAndDamageType { get; set; }
    public Dictionary<long, int> boostsUsed { get; set; }
    public List<LevelPickup> levelPickups { get; set; }
}

/// <summary>
/// One event of a match: its type and its data (such as "damage" and "delta_time", the seconds
/// since the match started).
/// </summary>
[Serializable]
public class MatchEvent
{
    public enum EventType
    {
        StartMatch,
        DamageEvent,
        EndMatch,
    }

    public EventType type { get; set; }
    public Hashtable data { get; set; }
}

/// <summary>
/// The damage dealt to, and the kills of, one creature tag with one damage type.
/// </summary>
[Serializable]
public class DamageAndKill
{
    public float damage { get; set; }
    public int kill { get; set; }
}

/// <summary>
/// How many of one creature, at one level, were killed.
/// </summary>
[Serializable]
public class MatchKillReport
{
    public string name { get; set; }
    public int level { get; set; }
    public int quantity { get; set; }
}

/// <summary>
/// A kill of a creature of a rarity above common.
/// </summary>
[Serializable]
public class RarityKill
{
    public string name { get; set; }
    public int rarity { get; set; }
    public int level { get; set; }
}

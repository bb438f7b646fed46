/*
 * Holds the player's per-level stats. Damage, kill and per-creature-type figures are read through
 * the combat data fetched in Start, while currency, deaths, loot and a running time score are kept
 * here. The time score grows each frame by Time.deltaTime only while the rules system reports a
 * status tagged active and none tagged pause_time. ResetTimeScore can set it to any starting
 * value.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;
using Rules;

/// <summary>
/// Holds all the stats for player kills, has methods for Report logic
/// to get what it needs.
/// </summary>
public class GameplayStatTracker : MonoBehaviour
{
    float m_timeScore;
    RulesHandle m_rulesHandle;
    public List<string> LevelLootRewards = new List<string>();
    [System.NonSerialized]
    public CombatData cd;
    public float LevelRangeDamage;
    public float LevelMeleeDamage;
    public int LevelDeaths;
    public float LevelGainedCurrency;
    public float LevelGainedCurrencyFromKills;
    public float silverPickupScore;
    public float KillScore
    {
        get { return cd.score; }
    }

	public int LevelKills
	{
		get { return cd.kills; }
	}

    public float TotalScore
    {
        // Kill score plus silver pickups, e.g. 150 from kills and 30 from pickups gives 180.
        get { return KillScore + silverPickupScore; }
    }

    #region Extended GameplayStatTracker

    public Dictionary<string, int> MeleeKillsByCreatureType
    {
        get { return cd.m_meleeStats.killsByCreatureType; }
    }

    public Dictionary<string, int> MeleeDamageByCreatureType
    {
        get { return cd.m_meleeStats.damageByCreatureType; }
    }

    public Dictionary<string, int> RangedKillsByCreatureType
    {
        get { return cd.m_rangeStats.killsByCreatureType; }
    }

    public Dictionary<string, int> RangedDamageByCreatureType
    {
        get { return cd.m_rangeStats.damageByCreatureType; }
    }

    #endregion

    public float LevelDamageDone { get { return cd.damageDone; } }
    public float LevelDamageTaken { get { return cd.damageTaken; } }
    public float LevelDamageBlocked { get { return cd.damageBlocked; } }
    // Use this for initialization
    public void Start()
    {
        m_rulesHandle = GetComponent<RulesHandle>();
        cd = ComponentAccessor.GetAccessor(gameObject).combatData;
        
        // Start begins the time score at zero; later calls to ResetTimeScore may start it
        // elsewhere.
        ResetTimeScore(0.0f);
    }

  
    // Update is called once per frame
    public void Update()
    {
        UpdateTimeScore();
    }
    public void ResetTimeScore(float time)
    {
        m_timeScore = time;
    }



    void UpdateTimeScore()
    {
        // One scratch list is passed by ref to both tag queries below.
        List<StatusInstance> statusInstances = new List<StatusInstance>();


        if (m_rulesHandle.RulesMixin.HasStatusWithTag("active",ref statusInstances)&&
            !m_rulesHandle.RulesMixin.HasStatusWithTag("pause_time",ref statusInstances))
        {
            m_timeScore += Time.deltaTime;
        }


    }

    public float GetTimeScore()
    {
        return m_timeScore;
    }


}

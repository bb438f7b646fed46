using UnityEngine;
using System.Collections.Generic;
using online.common.services.itemtx;
using carnage.common.services.players;
using System;
using Rules;
using System.Linq;

//Singleton that will record the match events to be sent on a match completed
public class MatchEventRecorder : Singleton<MatchEventRecorder>
{
    /// <summary>
    /// Events are appended in arrival order, beginning with StartMatch; each later event carries
    /// its seconds since Initialize as delta_time.
    /// </summary>
    private List<MatchEvent> m_listOfEvents; 
    /// <summary>
    /// Rarity kills are cleared by Initialize, so each match reports only its own.
    /// </summary>
    private List<RarityKill> m_rarityKills = new List<RarityKill>();
    private List<WargearManager> listOfWargearManagers;
    public Dictionary<long, ItemTxParamInput> ItemTxParamInputByDefId
    {
        get { return m_itemTxParamInputByDefId; }        
    }

    public Dictionary<string, Dictionary<string, DamageAndKill>> ReportByCreatureAndDamageType
    {
        get { return m_reportByCreatureAndDamageType; }
    }

    public List<MatchKillReport> MatchKillReport
    {
        get { return m_matchKillReport; }
    }
    
    public Dictionary<long, int> BoostsUsed
    {
        get { return m_boostsUsed; }
    }

    public List<MatchEvent> ListOfEvents
    {
        get { return m_listOfEvents; }
    }

    private DateTime matchStartTime;
    private CarnEndOfMatchReport m_report;

    private Dictionary<long, ItemTxParamInput> m_itemTxParamInputByDefId;
    private Dictionary<string, Dictionary<string, DamageAndKill>> m_reportByCreatureAndDamageType;
    private List<MatchKillReport> m_matchKillReport;
    private Dictionary<long, int> m_boostsUsed;
    private List<LevelPickup> levelPickups;

    //Initialize the recorder (in game)
    public void Initialize()
    {
        m_listOfEvents = new List<MatchEvent>();

        m_itemTxParamInputByDefId = new Dictionary<long, ItemTxParamInput>();
        m_reportByCreatureAndDamageType = new Dictionary<string, Dictionary<string, DamageAndKill>>();
        m_boostsUsed = new Dictionary<long, int>();
        m_matchKillReport = new List<MatchKillReport>();
        levelPickups = new List<LevelPickup>();
        m_rarityKills = new List<RarityKill>();

        EventBus.Instance.SetListener<OnDamageEvent>(AnalyseDamageEvent);
        EventBus.Instance.SetListener<OnKillEvent>(AnalyseKillEvent);
        EventBus.Instance.SetListener<OnBoostEvent>(BoostUsed);
        EventBus.Instance.SetListener<OnPickupAwardedEvent>(PickupObtained);

        // Local wall-clock time, which is the zero point for every delta_time value.
        matchStartTime = System.DateTime.Now;
        // Drop the cached report so GetEndOfMatchReport builds a new one for this match.
        m_report = null;

        MatchEvent newMatchEvent = new MatchEvent();
        newMatchEvent.type = MatchEvent.EventType.StartMatch;
        newMatchEvent.data = new System.Collections.Hashtable();
        newMatchEvent.data.Add("character_id", CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.id);

        m_listOfEvents.Add(newMatchEvent);
    }

    /// <summary>
    /// Each boost type gets one instance id, taken from the first use, while its used count adds up
    /// every use.
    /// </summary>
    private void BoostUsed(object sender, OnBoostEvent args)
    {
        BoostDescription item = args.boostDesc;
        int amount = args.numUsed;

        long boostTxId = CarnTxUtil.GetBoostTxId(item.id);

        // We know which boost was available; find the ID of the instance of the boost that the player *actually* had active.
        Dictionary<int, long> boostItemCharacterItemIdByBoostId = CarnageOnlineManager.Instance.Client.GetActiveCharacterResourceItems().Where(x => CarnTxUtil.IsTxIdBoost(x.itemDef_id)).ToDictionary(x => CarnTxUtil.GetBoostId(x.itemDef_id), x => x.id);

        // Note that there will conceivably be multiple boosts used during a match.
        if (!m_itemTxParamInputByDefId.ContainsKey(boostTxId) && boostItemCharacterItemIdByBoostId.ContainsKey(item.id))
        {
            m_itemTxParamInputByDefId.Add(boostTxId, new ItemTxParamInput()
            {
                itemInstance_id = boostItemCharacterItemIdByBoostId[item.id]
            });
        }

        // Boosts are unstackable, but there's potentially more than one type of boost.
        if (!m_boostsUsed.ContainsKey(boostTxId))
        {
            m_boostsUsed.Add(boostTxId, 0);
        }

        m_boostsUsed[boostTxId] += amount;
    }

    private void PickupObtained(object sender, OnPickupAwardedEvent args)
    {
        // Pickups with the same type, name and value are merged into one entry. The first instance
        // is stored as is and later matches raise its quantity.
        LevelPickup pickup = levelPickups.Find(x => x.type == args.pickup.type && x.name == args.pickup.name && x.value == args.pickup.value);

        if (pickup == null)
        {
            levelPickups.Add(args.pickup);
        }
        else
        {
            pickup.quantity++;
        }
    }

    //Analyse a damage for the Event only, doesnt count kills and only sums up damage
    private void AnalyseDamageEvent(object sender, OnDamageEvent args)
    {
        MatchEvent newMatchEvent = new MatchEvent();
        newMatchEvent.type = MatchEvent.EventType.DamageEvent;
        newMatchEvent.data = new System.Collections.Hashtable();
        newMatchEvent.data.Add("damage", args.damage);
        newMatchEvent.data.Add("delta_time", GetEventDeltaTimeInSeconds());

        m_listOfEvents.Add(newMatchEvent);

        // A damage event with no damage types still goes into the event list but adds nothing to
        // the per-tag report.
        if (args.damageTypes != null && args.damageTypes.Count > 0)
        {
            //For each tag, create a report (tag id) and a report (damage type id), and add the damage to this report
            foreach (string tag in args.victim.tags)
            {
                //If dont have record of the tag, add it to the dictionary
                if (!m_reportByCreatureAndDamageType.ContainsKey(tag))
                {
                    m_reportByCreatureAndDamageType.Add(tag, new Dictionary<string, DamageAndKill>());
                }

                Dictionary<string, DamageAndKill> report = m_reportByCreatureAndDamageType[tag];
                foreach (string damageType in args.damageTypes)
                {
                    //If dont have record of the damage type, add it to the dictionary
                    if (!report.ContainsKey(damageType))
                    {
                        report.Add(damageType, new DamageAndKill { damage = 0, kill = 0 });
                    }

                    report[damageType].damage += args.damage;
                }
            }
        }
    }

    //Analyse a kill, fill up the game event report, the reportBy dictionary, and the kill report with kill infos
    private void AnalyseKillEvent(object sender, OnKillEvent args)
    {
        int victimId = args.victimId;
        string victimName = args.victimName;
        int victimLevel = args.victimLevel;

        // Tags come from the rules object found by victim id, not from the event. Unlike the
        // damage path, a null damageTypes here is not checked.
        Rules.Object obj = Rules.RulesManager.Instance().GetByID<Rules.Object>(victimId, true);

        //For each that has a tag, create a report (tag id) and create a report (damage type id), and add one kill to this report
        foreach (string tag in obj.tags)
        {
            if (!m_reportByCreatureAndDamageType.ContainsKey(tag))
            {
                m_reportByCreatureAndDamageType.Add(tag, new Dictionary<string, DamageAndKill>());
            }

            Dictionary<string, DamageAndKill> report = m_reportByCreatureAndDamageType[tag];
            foreach (string damageType in args.damageTypes)
            {
                if (!report.ContainsKey(damageType))
                {
                    report.Add(damageType, new DamageAndKill { damage = 0, kill = 0 });
                }

                report[damageType].kill++;
            }
        }

        // Add the kill to our gameReport.
        int victimIndex = m_matchKillReport.FindIndex(t => t.name == victimName && t.level == victimLevel);
        if (victimIndex == -1)
        {
            m_matchKillReport.Add(new MatchKillReport { name = victimName, level = victimLevel, quantity = 1 });
        }
        else
        {
            m_matchKillReport[victimIndex].quantity++;
        }

        // A rarity above zero counts as a treasure and is also recorded on its own, in addition to
        // the normal kill entry.
        if (args.rarity > 0)
        {
            EventBus.Instance.Send<OnTreasureCollected>(new OnTreasureCollected());
            m_rarityKills.Add(new RarityKill() { name = victimName, rarity = args.rarity, level = victimLevel });
        }
    }

    //When the goals condition is reached, generate his end of match report with the value of this match
    public MatchEvent[] GetMatchEvents()
    {
        MatchEvent newMatchEvent = new MatchEvent();
        newMatchEvent.type = MatchEvent.EventType.EndMatch;
        newMatchEvent.data = new System.Collections.Hashtable();
        newMatchEvent.data.Add("delta_time", GetEventDeltaTimeInSeconds());

        m_listOfEvents.Add(newMatchEvent);

        return m_listOfEvents.ToArray();
    }

    /// <summary>
    /// The report is built once and then cached. It holds references to the live collections, so
    /// events that arrive later still show up in it. Every report marks the mission as completed.
    /// </summary>
    public CarnEndOfMatchReport GetEndOfMatchReport()
    {
        if (m_report == null)
        {
            m_report = new CarnEndOfMatchReport
            {
                nodeId = GameManager.Instance.SessionData.currentNodeID,
                missionCompleted = true,
                matchEvents = GetMatchEvents(),
                matchKills = m_matchKillReport,
                rarityKills = m_rarityKills,
                reportByCreatureAndDamageType = m_reportByCreatureAndDamageType,
                boostsUsed = m_boostsUsed,
                levelPickups = levelPickups
            };
        }

        return m_report;
    }

    //Get the delta time in seconds between the time this match has started and "Now"
    private double GetEventDeltaTimeInSeconds()
    {
        return (System.DateTime.Now - matchStartTime).TotalSeconds;
    }
}

/*
 * Trigger volume that runs named rules on any entity whose combat allegiance bits overlap this
 * marker's team mask. Start turns the inspector mask into a cached allegiance. OnTriggerEnter
 * looks up each listed rule by name and executes it with the entering object as both arguments.
 * Matching entries are counted, and the marker deactivates once a positive trigger limit is
 * reached.
 */
using UnityEngine;

public class ApplyRuleMarker : MonoBehaviour
{
    // Team masks are be used for multiple reasons
    public enum TeamAffected
    {
        /// <summary>
        /// Each team is one bit, so several teams can be combined into one mask.
        /// </summary>
        Team1 = 1 << 0, 
        Team2 = 1 << 1,
        Team3 = 1 << 2, 
        Team4 = 1 << 3,
        Team5 = 1 << 4, 
        Team6 = 1 << 5,
        Team7 = 1 << 6, 
        Team8 = 1 << 7,
    }

    public string[] rulesToApply = new string[] { };

    /// <summary>
    /// Zero or less means unlimited; a positive value deactivates the marker after that many
    /// matching entries.
    /// </summary>
    public int timesCanBeTriggered = 0;
    private int timesTriggered = 0;

    [EnumMask]
    public TeamAffected teamAffected;
    private uint allegiance = 0;


    public void Start()
    {
        uint allegiance = (uint)teamAffected; 
        // An empty mask could never overlap any allegiance, so it falls back to Team1.
        if(allegiance == 0)
        {
            allegiance = (uint)ApplyRuleMarker.TeamAffected.Team1; 
        }
        this.allegiance = allegiance;
    }

    public void OnDestroy()
    {
    }

    public void OnTriggerEnter(Collider other)
    {
        CombatData otherCD = ComponentAccessor.GetAccessor(other.gameObject).combatData;

        if(otherCD == null)
        {
            return;
        }

        // Bitwise overlap: a mask of Team1|Team3 (5) matches an allegiance of 4 but not 2. Entries
        // that don't match are not counted toward the limit.
        if((allegiance & otherCD.Allegiance) > 0)
        {
            int i = 0; 
            int ruleCount = rulesToApply.Length;
            for(; i < ruleCount; ++i)
            {
                // Blank rule slots are skipped rather than looked up.
                if(string.IsNullOrEmpty(rulesToApply[i]))
                {
                    continue;
                }
                
                Rules.Rule rule = Rules.RulesManager.Instance().GetByName<Rules.Rule>(rulesToApply[i], true);
                if(rule != null)
                {
                    rule.Execute(other.gameObject, other.gameObject);
                }
            }

            timesTriggered++;
            // With a limit of 2, the second matching entry disables the object.
            if(timesCanBeTriggered > 0 && timesTriggered >= timesCanBeTriggered)
            {
                gameObject.SetActive(false);
            }
        }
    }
}

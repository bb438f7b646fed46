/*
 * Collects pending rewards grouped by RewardSource inside the game manager's saved campaign data,
 * so every RewardCache instance shares one store. Add appends to a source's list, creating it on
 * first use. Consume hands back and clears either all rewards or one source's rewards, and saves
 * campaign data only when something was taken.
 */
using UnityEngine;
using Utilities;
using System.Collections.Generic;

public class RewardCache
{
    Dictionary<RewardSource, System.Collections.Generic.List<Reward>> rewardCache
    {
        // Every access, reads included, marks the campaign data dirty.
        get { Singleton<GameManager>.Instance.SavedData.CampaignData.dirty = true; return Singleton<GameManager>.Instance.SavedData.CampaignData.rewardCache; }
    }

    public RewardCache() {}

    public void Add(System.Collections.Generic.List<Reward> reward, RewardSource source = RewardSource.DontCare)
    {
        if (!rewardCache.ContainsKey(source))
        {
            rewardCache[source] = new System.Collections.Generic.List<Reward>();
        }
        rewardCache[source].AddRange(reward);
    }

    public void Add(Reward reward, RewardSource source = RewardSource.DontCare)
    {
        if (!rewardCache.ContainsKey(source))
        {
            rewardCache[source] = new System.Collections.Generic.List<Reward>();
        }
        rewardCache[source].Add(reward);
    }

    public System.Collections.Generic.List<Reward> Consume()
    {
        System.Collections.Generic.List<Reward> currentReward = new System.Collections.Generic.List<Reward>();
        foreach (List<Reward> reward in rewardCache.Values)
        {
            currentReward.AddRange(reward);
        }
        // All sources are merged in dictionary order, then all keys are removed together.
        rewardCache.Clear();
        if (currentReward.Count > 0)
        {
            Save();
        }
        return currentReward;        
    }

    public System.Collections.Generic.List<Reward> Consume(RewardSource source)
    {
        System.Collections.Generic.List<Reward> sourceReward = new System.Collections.Generic.List<Reward>();
        if (rewardCache.ContainsKey(source))
        {
            sourceReward.AddRange(rewardCache[source]);
            // The source's list is emptied but its key stays; an unknown source returns an empty
            // list without saving.
            rewardCache[source].Clear();
        }
        if (sourceReward.Count > 0)
        {
            Save();
        }
        return sourceReward;
    }

    public void Save()
    {
        Singleton<GameManager>.Instance.SavedData.SaveCampaignData();
    }
}

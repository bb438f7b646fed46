/*
 * Converts between item cache entries, store items, item instance DTOs and rewards, and keeps
 * per-level progress records on a character: completed missions, challenge stars, collectibles and
 * the shown flag. Each store item conversion resolves its Wargear through RulesManager, using the
 * wargear id that CarnTxUtil maps from the item definition id. The LevelProgress helpers create
 * their lists on first use, so a fresh record with null lists can be passed to any of them.
 * GetLevelProgressForID creates and attaches a record when none exists, so looking up a level can
 * change the character.
 */
using System.Collections.Generic;
using carnage.common;
using Rules;
using common.x;
using common.x.tinyjson;
using carnage.common.services.players;
using online.client.bootstrap;
using online.common.services.itemtx;

public static class CarnageDTOExtensions
{

    /// <summary>
    /// The item's start level is passed as both the start level and the current level, and the
    /// currency comes from the item's own metadata.
    /// </summary>
    public static StoreItem ToStoreItem(this ItemCache.Item item)
    {
        var wargear = RulesManager.Instance().GetByID<Wargear>((int)carnage.common.services.players.CarnTxUtil.ItemDefIdToWargearId(item.itemDefId), true);
        return new StoreItem(wargear, item.meta.startLvl, item.meta.startLvl, item.meta.maxLvl, 0, item.meta.currencyType);
    }

    /// <summary>
    /// Builds an instance holding exactly one unit of the item, and pretendId becomes the instance
    /// id. Start level, max level and price currency are serialized to JSON in meta, where
    /// ToStoreItem and ToReward read them back.
    /// </summary>
    public static ItemInstanceDTO ToItemInstance(this StoreItem storeItem, long slotId, long slotSequence, long pretendId)
    {
        var ret = new ItemInstanceDTO
        {
            id = pretendId,
            itemDef_id = storeItem.ItemDefId,
            quantity = 1,
            maxQuantity = 1,
            level = storeItem.ItemLevel,
            itemSlotSequence = slotSequence,
            itemSlot_id = slotId,
            meta = Json.ToJson(new ItemInstanceMetadata
            {
                startLvl = storeItem.StartLevel,
                maxLvl = storeItem.MaxLevel,
                currencyType = storeItem.Price.Currency,
            }),
        };
        return ret;
    }

    /// <summary>
    /// Reverses ToItemInstance with two differences: the current level comes from the instance's
    /// own level, and the currency is always GameConst.Currency.FreeSoft, whatever currency the
    /// metadata holds.
    /// </summary>
    public static StoreItem ToStoreItem(this ItemInstanceDTO itemInstance)
    {
        var meta = itemInstance.GetMetaData();
        var wargearId = CarnTxUtil.ItemDefIdToWargearId(itemInstance.itemDef_id);
        var wargear = RulesManager.instance.GetByID<Wargear>((int)wargearId, true);
        return new StoreItem(wargear, (int)meta.startLvl, itemInstance.level, (int)meta.maxLvl, 0, GameConst.Currency.FreeSoft);
    }

    /// <summary>
    /// The reward carries the item definition id narrowed to int and the start level from the
    /// metadata, not the instance's current level.
    /// </summary>
    public static Reward ToReward(this ItemInstanceDTO itemInstance)
    {
        var meta = itemInstance.GetMetaData();
        var reward = new Reward
        {
            type = RewardType.WARGEAR,
            id = (int)itemInstance.itemDef_id,
            level = meta.startLvl,
        };
        return reward;
    }


    /// <summary>
    /// Adds a unique entry to the list of completed missions.
    /// </summary>
    /// <param name="missionName"></param>
    public static void AddCompletedMission(this LevelProgress levelProgress, string missionName )
    {
        if (levelProgress.missions == null)
        {
            levelProgress.missions = new List<string>();
        }

        // List.Contains uses ordinal, case-sensitive string equality, so two names that differ
        // only in case are stored as separate entries.
        if (!levelProgress.missions.Contains(missionName))
        {
            levelProgress.missions.Add(missionName);
        }
    }

    /// <summary>
    /// Returns 0 when the stars list is null or holds no more than challengeIndex entries, so a
    /// challenge with no recorded value reads as zero stars.
    /// </summary>
    public static int GetStarsForChallengeIndex(this LevelProgress levelProgress, int challengeIndex)
    {
        int stars = 0;

        if (levelProgress.stars != null)
        {
            if (levelProgress.stars.Count > challengeIndex)
            {
                stars = levelProgress.stars[challengeIndex];
            }
        }

        return stars;
    }

    public static void SetStarForIndex(this LevelProgress levelProgress, int challengeIndex, int stars)
    {
        if (levelProgress.stars == null)
        {
            levelProgress.stars = new List<int>();
        }
        // When the index lies past the end, the list is first padded with zeros up to
        // challengeIndex, and the value then goes in at the end. Example: stars [3] and
        // challengeIndex 3 becomes [3, 0, 0, stars].
        if (levelProgress.stars.Count <= challengeIndex)
        {
            while (levelProgress.stars.Count < challengeIndex)
            {
                levelProgress.stars.Add(0);
            }
            levelProgress.stars.Insert(challengeIndex, stars);
        }
        else
        {
            levelProgress.stars[challengeIndex] = stars;
        }

    }

    /// <summary>
    /// Returns 0 when either the record or its stars list is null; totalLevelStars relies on this
    /// to sum a record safely.
    /// </summary>
    public static int GetNumStarEntries(this LevelProgress levelProgress)
    {
        int numEntries = 0;


        if (levelProgress != null && levelProgress.stars != null)
        {
            numEntries = levelProgress.stars.Count;
        }

        return numEntries;
    }

    public static int totalLevelStars(this LevelProgress levelProgress)
    {
        int t = 0;

        int numStars = levelProgress.GetNumStarEntries();

        for (int i = 0; i < numStars; ++i)
        {

            t += levelProgress.stars[i];
        }

        return t;
    }

    public static void SetCollectable(this LevelProgress levelProgress, string collectableName , bool isCollected)
    {
        if(levelProgress.collectibles == null)
        {
            levelProgress.collectibles = new List<string>();
        }

        // Passing false never removes an existing entry; it only makes sure the list exists.
        if(isCollected && !levelProgress.collectibles.Contains(collectableName))
        {
            levelProgress.collectibles.Add(collectableName);
        }

    }

    //Convenience function to return if  a level has ever been seen
    public static bool HasLevelBeenShown(this LevelProgress levelProgress)
    {
        // levelShown is converted with System.Convert.ToBoolean, so if the field is numeric, any
        // nonzero value counts as shown.
        return System.Convert.ToBoolean(levelProgress.levelShown);
    }

    /// <summary>
    /// Searches the records one by one and returns the first whose levelID matches. When none
    /// matches, it creates a new record and appends it to the character.
    /// </summary>
    public static LevelProgress GetLevelProgressForID(this Character character, int ID)
    {
        
        if(character.levelProgress != null)
        {
            for(int i = 0; i < character.levelProgress.Count; ++i)
            {
                if(ID == character.levelProgress[i].levelID)
                {
                    return character.levelProgress[i];
                }
            }
        }

        return character.CreateLevelProgress(ID);

    }

    /// <summary>
    /// Appends without checking for an existing record with the same ID. A direct call for a level
    /// that is already recorded therefore adds a second record, and GetLevelProgressForID will
    /// never return it.
    /// </summary>
    public static LevelProgress CreateLevelProgress(this Character character, int ID)
    {
        LevelProgress levelProgress = new LevelProgress();
        levelProgress.levelID = ID;
        levelProgress.characterType = character.characterType;
        if (character.levelProgress == null)
        {
            character.levelProgress = new List<LevelProgress>();
        }
        character.levelProgress.Add(levelProgress);
        return levelProgress;
    }

}

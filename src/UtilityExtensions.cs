using System.Linq;
using carnage.common.services.players;
using common.x;
using online.common.services.itemtx;
using Rules;

/// <summary>
/// Reads game records out of the player's item instances: a wargear item's augmentors and its
/// wargear instance, and an item's tags.
/// </summary>
public static class UtilityExtensions
{
    /// <summary>
    /// The augmentors put in a wargear item, one entry per socket (null for an empty socket).
    /// </summary>
    public static AugmentorInstance[] GetAugmentors(this ItemInstanceDTO item)
    {
        ItemInstanceMetadata meta = item.GetMetaData();
        if (meta.wargearMeta == null || meta.wargearMeta.augmentors == null)
        {
            return new AugmentorInstance[0];
        }
        AugmentorInstance[] augmentors = new AugmentorInstance[meta.wargearMeta.augmentors.Length];
        for (int i = 0; i < augmentors.Length; i++)
        {
            long? augmentorItemId = meta.wargearMeta.augmentors[i];
            ItemInstanceDTO augmentorItem = augmentorItemId == null ? null : CarnageOnlineManager.Instance.Client.GetItemInstanceDTOFromId((long)augmentorItemId);
            if (augmentorItem != null)
            {
                augmentors[i] = augmentorItem.CreateAugmentorInstance();
            }
        }
        return augmentors;
    }

    public static WargearInstance CreateWargearInstance(this ItemInstanceDTO item)
    {
        return new WargearInstance(item.GetWargear(), item.level, item.GetMaxLevel(), item.GetAugmentors());
    }

    /// <summary>
    /// The item's tags as an item slot lists the tags it takes: the Jenkins96 hash of each tag of
    /// the item's wargear (none for other items).
    /// </summary>
    public static XHashSet<long> GetTags(this ItemInstanceDTO item)
    {
        Wargear wargear = item.GetWargear();
        return wargear == null ? new XHashSet<long>() : new XHashSet<long>(wargear.tags.Select(tag => (long)Jenkins96.GetHash(tag)));
    }
}

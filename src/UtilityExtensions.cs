using carnage.common.services.players;
using online.common.services.itemtx;
using Rules;

/// <summary>
/// Reads game records out of the player's item instances.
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
                Augmentor desc = RulesManager.Instance().GetByID<Augmentor>(CarnTxUtil.GetAugmentorId(augmentorItem.itemDef_id));
                augmentors[i] = new AugmentorInstance(desc, augmentorItem.level);
            }
        }
        return augmentors;
    }
}

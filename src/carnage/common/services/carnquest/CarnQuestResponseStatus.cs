namespace carnage.common.services.carnquest
{
    /// <summary>
    /// Quest Response Status
    /// </summary>
    public enum CarnQuestResponseStatus
    {
        /// <summary>
        /// Operation was successful.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Operation failed.
        /// </summary>
        Fail_Unknown = 1,

        /// <summary>
        /// Operation failed as the item tx substrate didn't want to do the transaction.
        /// Ex. when we attempt to skip the quest's waiting period.
        /// </summary>
        Fail_ItemTxSaidNo = 2
    }
}

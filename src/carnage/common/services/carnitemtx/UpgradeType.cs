namespace carnage.common.services.carnitemtx
{
    /// <summary>
    /// The type of upgrade to perform. We want to either advance the itemdef
    /// one level, ex. Common -> Rare, or we advance the itemdef from the current
    /// level to the max level.
    /// </summary>

    public enum UpgradeType
    {
        /// <summary>
        /// Level is 0, so it is the value when no upgrade type is set.
        /// </summary>
        Level,
        MaxLevel
    }
}

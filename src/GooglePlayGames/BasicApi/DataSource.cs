namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Where to look for data (cache or the network).
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Load the object from the cache and defers to the network only if no
        /// cached copy was found.  This can be extremely fast, but the data
        /// might be stale.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// Load the object from the network only.  If the data cannot be read
        /// from the source, an error will be returned.
        /// </summary>
        ReadNetworkOnly
    };
}

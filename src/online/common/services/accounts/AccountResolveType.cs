namespace online.common.services.accounts
{
    /// <summary>
    /// Picks which side wins when local and server data are resolved.
    /// </summary>
    public enum AccountResolveType
    {
        /// <summary>
        /// Local -> Server
        /// </summary>
        LocalToServer,

        /// <summary>
        /// Server -> Local
        /// </summary>
        ServerToLocal
    }

}

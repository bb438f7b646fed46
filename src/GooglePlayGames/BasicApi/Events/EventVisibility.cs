namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Whether or not the event is to be shown to clients.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Hidden from UI.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// Shown to the user.
        /// </summary>
        Revealed = 2,
    };
}

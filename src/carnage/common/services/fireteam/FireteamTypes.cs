namespace carnage.common.services.fireteam
{
    /// <summary>
    /// The various types of action users can take against a fireteam slot.
    /// </summary>
    public enum SlotAction
    {
        /// <summary>
        /// None is -1 so Create can stay 0; as a result default(SlotAction) is Create, not None.
        /// </summary>
        None = -1,
        Create = 0,
        Join = 1,
        InProgress = 2,
        Claimable = 3,
        Cooldown = 4,
        Locked = 5
    }

    /// <summary>
    /// Response status for fireteam server operations.
    /// </summary>
    public enum FTResponseStatus
    {
        /// <summary>
        /// Only Success is 0; every other value is a specific failure reason.
        /// </summary>
        Success = 0,
        Failure = 1,
        SlotUnavailable = 2,
        FireteamFull = 3,
        AlreadyJoined = 4,
        FireteamExpired = 5
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Represents the state of video capture.
    /// </summary>
    public enum VideoQualityLevel
    {
        /// <summary>
        /// Unknown is -1, so default(VideoQualityLevel) is SD at 0.
        /// </summary>
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3,
    }
}

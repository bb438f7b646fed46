namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Represents the state of video capture.
    /// </summary>
    public enum VideoCaptureMode
    {
        /// <summary>
        /// Unknown is -1, so default(VideoCaptureMode) is File, not Unknown.
        /// </summary>
        Unknown = -1,
        File = 0,
        Stream = 1,
    }
}

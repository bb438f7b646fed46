namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Represents the state of video capture.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// No member is 0, so default(VideoCaptureOverlayState) matches no named state.
        /// </summary>
        Unknown = -1,
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4,
    }
}

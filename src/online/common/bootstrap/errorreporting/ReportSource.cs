namespace online.common.bootstrap.errorreporting
{
    /// <summary>
    /// The different sources of error report
    /// </summary>
    public enum ReportSource
    {
        /// <summary>
        /// Members have implicit values 0 to 4, so reordering them changes their numbers.
        /// </summary>
        TEST, EDITOR, SERVER, IOS_CLIENT, ANDROID_CLIENT
    }
}

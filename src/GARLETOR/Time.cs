namespace GARLETOR
{
    /// <summary>
    /// The game clock for timestamps the server sends (events, fireteam and quest timers): the
    /// current time in UTC, as the server's times are.
    /// </summary>
    public static class Time
    {
        public static System.DateTime GetTime()
        {
            return System.DateTime.UtcNow;
        }
    }
}

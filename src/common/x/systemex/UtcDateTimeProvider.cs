using System;

namespace common.x.systemex
{
    /// <summary>
    /// The device clock in UTC, with milliseconds counted from the Unix epoch.
    /// </summary>
    public class UtcDateTimeProvider : IUtcDateTimeProvider
    {
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public DateTime Epoch { get { return epoch; } }

        public DateTime UtcNow { get { return DateTime.UtcNow; } }

        public double UtcNowMs { get { return (DateTime.UtcNow - epoch).TotalMilliseconds; } }
    }
}

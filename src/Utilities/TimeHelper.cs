using System.Text;

namespace Utilities
{
    /// <summary>
    /// Formats a time span in seconds for timers.
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// Splits the seconds into days, hours, minutes and seconds and writes the two largest
        /// units, the second with two digits: 90061 gives "1d 01h", 3725 "1h 02m", 125 "2m 05s", 42
        /// "0m 42s". A negative time counts as 0.
        /// </summary>
        public static void GetTimeFormat(double seconds, out int secs, out int days, out int hours, out int mins, out string text, StringBuilder sb)
        {
            long total = seconds > 0 ? (long)seconds : 0;
            days = (int)(total / ActorConstants.SECONDS_PER_DAY);
            hours = (int)(total / ActorConstants.SECONDS_PER_HOUR % 24);
            mins = (int)(total / ActorConstants.SECONDS_PER_MINUTE % 60);
            secs = (int)(total % ActorConstants.SECONDS_PER_MINUTE);

            sb.Length = 0;
            if (days > 0)
            {
                sb.Append(days).Append("d ").Append(hours.ToString("00")).Append('h');
            }
            else if (hours > 0)
            {
                sb.Append(hours).Append("h ").Append(mins.ToString("00")).Append('m');
            }
            else
            {
                sb.Append(mins).Append("m ").Append(secs.ToString("00")).Append('s');
            }
            text = sb.ToString();
        }
    }
}

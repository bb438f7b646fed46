/// <summary>
/// Time units in seconds.
/// </summary>
public static class ActorConstants
{
    public const int SECONDS_PER_MINUTE = 60;
    public const int SECONDS_PER_HOUR = 60 * SECONDS_PER_MINUTE;
    public const int SECONDS_PER_DAY = 24 * SECONDS_PER_HOUR;
}

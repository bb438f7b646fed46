using System;


/// <summary>
/// Stores system time in a higher resolution than Unity Time. This allows
/// us to calculate deltaTimes per frame
/// </summary>
public static class SystemTime
{
    /// <summary>
    /// Returns the current time of the app as a double
    /// </summary>
    public static double time
    {
        get {
            // DateTime.Now is local wall-clock time.
            long ticks = DateTime.Now.Ticks;
            // A tick is 100 ns, so 10,000,000 ticks make 1.0 second.
            double t = ticks * 1e-7;
            return t;
        }
    }

    /// <summary>
    /// This is captured once, when the class is first used.
    /// </summary>
    private static double _timeAtLaunch = SystemTime.time;

    /// <summary>
    /// Returns the amount of time that has passed since launch
    /// </summary>
    public static double timeSinceLaunch
    {
        get { return SystemTime.time - SystemTime._timeAtLaunch; }
    }
}

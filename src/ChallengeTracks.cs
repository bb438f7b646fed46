/// <summary>
/// The tracks a friend challenge can be run on; TrackData is the one picked.
/// </summary>
public class ChallengeTracks
{
    public class TrackData
    {
    }
}

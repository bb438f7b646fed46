/// <summary>
/// The companion the player picked for a mission, and the mission's full name (map and mode)
/// that the pick was made for.
/// </summary>
public class CompanionChoiceInfo
{
    public string FullMissionName;
}

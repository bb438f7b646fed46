/// <summary>
/// Reward origins, with a DontCare value listed last.
/// </summary>
public enum RewardSource
{
	Quest,
	StarReward,
	Fireteam,
	Mission,
	DontCare,
};

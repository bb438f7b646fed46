/// <summary>
/// Reward kinds in declaration order, from NONE at zero through RESOURCE.
/// </summary>
public enum RewardType
{
	NONE,
	WARGEAR,
	SILVER,
	BLOODORE,
	GOLD,
	GOLDCLEAR,
	CHARACTER,
	SUPPLYCACHE,
	RANDOM,
	STAMINA,
	BOOST,
	EXPERIENCE,
	UNLOCK,
	TOKEN,
	ARMYMODIFIER,
	AUGMENTOR,
	RESOURCE
}

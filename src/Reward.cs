/*
 * Represents one granted reward by type, id and level. The id points at a Wargear for WARGEAR, a
 * Rules.Object for CHARACTER, and a RewardDescription for the other types built here. The static
 * Generate overloads build rewards from one RewardDescription, a list of them, or a Loot roll, and
 * RANDOM descriptions can recurse into further Loot. The display methods switch on type and
 * resolve the backing resource through RulesManager on every call. CalculateValue scales the
 * description's value by its progression graph at the reward's level.
 */
using System;
using System.Collections.Generic;
using Rules;
using TalviNia;
using GARLETOR;


public class Reward {

	public RewardType type { get; set; }

	public int id { get; set; }

	public int level { get; set; }

	/// <summary>
	/// Both constructors set this to 1.
	/// </summary>
	public int visibility { get; set; }

	public Reward ()
	{
		type = RewardType.NONE;

		id = 0;
		level = 0;
		visibility = 1;
	}

	public Reward(RewardType newType, int newid, int newlevel)
	{
		type = newType;
		id = newid;
		level = newlevel;
		visibility = 1;
	}

	/// <summary>
	/// Builds rewards from one description, but only when its conditions pass for target under
	/// "Rewards"; otherwise the list is empty. WARGEAR and CHARACTER find the resource named by
	/// reference and store its id, RANDOM expands a Loot, and every other type stores the
	/// description's own id.
	/// </summary>
	public static List<Reward> Generate ( RewardDescription description, int level, object target, GARLETORRandom rand = null )
	{
		List<Reward> rewardList = new List<Reward> ();

		if (description.conditions.Evaluate ("Rewards", target, target)) {
			switch (description.type) {
			case RewardType.WARGEAR:
				Wargear gear = RulesManager.Instance().GetByName<Wargear>( description.reference, false );
				Reward newReward = new Reward(RewardType.WARGEAR, gear.id, level);
				
				// Replaces the given level with ItemLogic.GenerateItemLevel, based on the target's
				// average wargear level.
				if (description.levelRelativeToAverageWargear) {
					int averageWargear = RulesManager.Instance().callbacks.GetAverageWargearLevel(target);
					newReward.level = ItemLogic.GenerateItemLevel(level, averageWargear);
				}
				rewardList.Add(newReward);
				break;
			case RewardType.CHARACTER:
				Rules.Object adult = RulesManager.Instance().GetByName<Rules.Object>( description.reference );
				rewardList.Add( new Reward(RewardType.CHARACTER, adult.id, level));
				break;
			case RewardType.RANDOM:
				Loot _t = RulesManager.Instance().GetByName<Loot>(description.reference);
				// The description's rarity is passed as the Loot overload's lootGrade; the loot's
				// entries can themselves be descriptions, so expansion can recurse.
				rewardList.AddRange( Generate(_t, level, target, rand, description.rarity));
				break;
			default:
				rewardList.Add( new Reward( description.type, description.id, level));
				break;
			}
		}

		return (rewardList);
	}

	/// <summary>
	/// Concatenates the rewards of each description in list order; a description whose conditions
	/// fail adds nothing.
	/// </summary>
	public static List<Reward> Generate ( List<RewardDescription> rewardDescriptions, int level, object target, GARLETORRandom rand = null ) {

		List<Reward> rewardList = new List<Reward> ();

		for( int i = 0, count = rewardDescriptions.Count; i < count; i++ )
		{
			RewardDescription currentReward = rewardDescriptions[i];
			rewardList.AddRange( Reward .Generate ( currentReward, level, target, rand ) );
		}

		return rewardList;
	}

	/// <summary>
	/// Each rolled name is tried first as a RewardDescription, with its conditions checked. If none
	/// exists, it is tried as a Wargear, which is added at the given level with no condition check.
	/// Names that match neither are reported and skipped.
	/// </summary>
	public static List<Reward> Generate ( Loot loot, int level, object target, GARLETORRandom rand = null, int lootGrade = 0 )
	{
		List<Reward> rewardList = new List<Reward> ();

		List<string> entries = loot.Execute (level, target, rand, lootGrade);
		for (int i = 0, count = entries.Count; i < count; ++i) {
			string entryName = entries [i];
			
			//They could be either rewards or wargear.
			//First, try to find a reward of that name. If we don't find it there
			//Look for wargear
			
			RewardDescription rewardDesc = RulesManager.Instance().GetByName<RewardDescription> (entryName, false);

			if (rewardDesc != null) {
				rewardList.AddRange ( Generate ( rewardDesc, level, target, rand ) );
			} else {
				Wargear gear = RulesManager.Instance().GetByName<Wargear> ( entryName, false);
				if (gear == null) {
					RulesManager.Instance().callbacks.Error( "Tried to get a bad reward (not Wargear or Reward type) of the name: " + entryName );
				} else {
					rewardList.Add ( new Reward( RewardType.WARGEAR, gear.id, level ) );
				}
			}
		}
		
		return (rewardList);
	}

	/// <summary>
	/// Resolves a display name from the resource behind type and id; the TOKEN and default branches
	/// fill $VALUE with CalculateValue truncated to int, and TOKEN also fills $UNIT with the
	/// referenced object's name.
	/// </summary>
	public string GetName()
	{
		switch (type) {
		case RewardType.WARGEAR:
			Wargear wargear = RulesManager.Instance().GetByID<Wargear>(id);
			return LocManager.Instance.GetLocString(wargear.archetype);
		case RewardType.CHARACTER:
			Rules.Object character = RulesManager.Instance().GetByID<Rules.Object>(id);
			return LocManager.Instance.GetLocString(character.locName.id);
		case RewardType.TOKEN:
			RewardDescription desc = GetRulesDescription();
			
			Rules.Object tokenObject = RulesManager.Instance().GetByName<Rules.Object>(desc.reference);
			string descString = LocManager.Instance.GetLocString(desc.locName.id);
			string objectString = LocManager.Instance.GetLocString(tokenObject.locName.id);
			
			// Example: a value of 40 with a graph value of 1.5 at the reward's level gives 60,
			// which is shown through GetDisplayNumber(60).
			descString = descString.Replace("$VALUE", RulesManager.Instance().callbacks.GetDisplayNumber( (int)CalculateValue()));
			descString = descString.Replace("$UNIT", objectString);
			
			return descString;
		case RewardType.ARMYMODIFIER:
			RewardDescription reward = RulesManager.Instance ().GetByID<RewardDescription> (id);
			ChallengeGameplay encounter = RulesManager.Instance().GetByName<ChallengeGameplay>(GetRulesDescription().reference);
			return LocManager.Instance.GetLocString(encounter.locName.id);
		case RewardType.AUGMENTOR:
			RewardDescription augMoadifier = RulesManager.Instance().GetByID<RewardDescription>(id);
			Augmentor augmentor = RulesManager.Instance().GetByName<Augmentor>(augMoadifier.reference);
			return LocManager.Instance.GetLocString(augmentor.type.locName.id);
		case RewardType.RESOURCE:
			RewardDescription resourceDesc = RulesManager.Instance().GetByID<RewardDescription>(id);
			ResourceDesc resource = RulesManager.Instance().GetByName<ResourceDesc>(resourceDesc.reference);
			return LocManager.Instance.GetLocString(resource.locName.id);
		default:
			RewardDescription currentReward = RulesManager.Instance ().GetByID<RewardDescription> (id);
			string baseString = LocManager.Instance.GetLocString(currentReward.locName.id);
			float value = CalculateValue();
			baseString = baseString.Replace("$VALUE", RulesManager.Instance().callbacks.GetDisplayNumber ( (int)value));
			
			return baseString;
		}
	}
	
	public IconInfo GetIcon()
	{
		switch (type) {
		case RewardType.WARGEAR:
			Wargear wargear = RulesManager.Instance().GetByID<Wargear>(id);
			return wargear.icon;
		case RewardType.CHARACTER:
			Rules.Object character = RulesManager.Instance().GetByID<Rules.Object>(id);
			return character.icon;
		case RewardType.ARMYMODIFIER:
			RewardDescription reward = RulesManager.Instance ().GetByID<RewardDescription> (id);
			ChallengeGameplay encounter = RulesManager.Instance().GetByName<ChallengeGameplay>(GetRulesDescription().reference);
			return encounter.icon;
		case RewardType.AUGMENTOR:
			RewardDescription augMoadifier = RulesManager.Instance().GetByID<RewardDescription>(id);
			Augmentor augmentor = RulesManager.Instance().GetByName<Augmentor>(augMoadifier.reference);
			return augmentor.icon;
		case RewardType.RESOURCE:
			RewardDescription resourceDesc = RulesManager.Instance().GetByID<RewardDescription>(id);
			ResourceDesc resource = RulesManager.Instance().GetByName<ResourceDesc>(resourceDesc.reference);
			return resource.icon;
		default:
			RewardDescription currentReward = RulesManager.Instance ().GetByID<RewardDescription> (id);
			return currentReward.icon;
		}
	}
	
	/// <summary>
	/// For WARGEAR this uses the wargear's locName, while GetName uses its archetype; for default
	/// types an empty localized description falls back to GetName().
	/// </summary>
	public string GetDescription()
	{
		string descString = string.Empty;
		switch (type) {
		case RewardType.WARGEAR:
			Wargear wargear = RulesManager.Instance().GetByID<Wargear>(id);
			descString = LocManager.Instance.GetLocString(wargear.locName.id);
			break;
		case RewardType.CHARACTER:
			Rules.Object character = RulesManager.Instance().GetByID<Rules.Object>(id);
			descString = LocManager.Instance.GetLocString(character.locDescription.id);
			break;
		case RewardType.AUGMENTOR:
			RewardDescription augMoadifier = RulesManager.Instance().GetByID<RewardDescription>(id);
			Augmentor augmentor = RulesManager.Instance().GetByName<Augmentor>(augMoadifier.reference);
			descString = LocManager.Instance.GetLocString(augmentor.locName.id);
			break;
		default:
			RewardDescription currentReward = RulesManager.Instance ().GetByID<RewardDescription> (id);
			descString = LocManager.Instance.GetLocString(currentReward.locDescription.id);
			if ( string.IsNullOrEmpty( descString ) ) {
				descString = GetName();
			}
			break;
		}

		return descString;
	}
	
	/// <summary>
	/// Returns the condition texts of the wargear, character or reward description behind this
	/// reward; every branch replaces the initial empty list.
	/// </summary>
	public List<string> GetConditionDescription()
	{
		List<string> descStrings = new List<string> ();
		switch (type) {
		case RewardType.WARGEAR:
			Wargear wargear = RulesManager.Instance().GetByID<Wargear>(id);
			descStrings = wargear.conditions.GetRulesLocDescriptions();
			break;
		case RewardType.CHARACTER:
			Rules.Object character = RulesManager.Instance().GetByID<Rules.Object>(id);
			descStrings = character.conditions.GetRulesLocDescriptions();
			break;
		default:
			RewardDescription currentReward = RulesManager.Instance ().GetByID<RewardDescription> (id);
			descStrings = currentReward.conditions.GetRulesLocDescriptions();
			break;
		}
		
		return descStrings;
	}
	
	/// <summary>
	/// CHARACTER rewards report a fixed rarity of 5; other types read it from the wargear or the
	/// reward description.
	/// </summary>
	public int GetRarity()
	{
		switch (type) {
		case RewardType.WARGEAR:
			Wargear wargear = RulesManager.Instance().GetByID<Wargear>(id);
			return wargear.rarity;
		case RewardType.CHARACTER:
			return 5;
		default:
			RewardDescription currentReward = RulesManager.Instance ().GetByID<RewardDescription> (id);
			return currentReward.rarity;
		}
	}
	
	/// <summary>
	/// WARGEAR and CHARACTER are worth 0 here. Other types use the description's value, multiplied
	/// by its progression graph at level when a graph is set, with this reward passed to the graph.
	/// </summary>
	public float CalculateValue()
	{
		float _t = 0.0f;
		switch (type) {
		case RewardType.WARGEAR:
		case RewardType.CHARACTER:
			//For these, just return value
			break;
		default:
			RewardDescription currentReward = RulesManager.Instance().GetByID<RewardDescription>(id);
			if ( currentReward.progressionGraph != null )
			{
				_t = currentReward.value * currentReward.progressionGraph.Evaluate( level, this);
			}
			else
			{
				_t = currentReward.value;
			}
			break;
		}
		return _t;
	}
	
	/// <summary>
	/// The id is a RewardDescription id only for types other than WARGEAR and CHARACTER; GetName
	/// calls this for TOKEN and ARMYMODIFIER.
	/// </summary>
	public RewardDescription GetRulesDescription()
	{
		RewardDescription descr = RulesManager.Instance().GetByID<RewardDescription>( id, false );
		return descr;
	}
	
	/// <summary>
	/// Returns the underlying resource as a NamedResource: the wargear or object itself, the
	/// Augmentor named by the description's reference, or the RewardDescription for any other type.
	/// </summary>
	public NamedResource GetNamedResource()
	{
		NamedResource rewardResource = null;
		
		switch ( type )
		{
		case RewardType.WARGEAR:
			rewardResource = RulesManager.Instance().GetByID<Wargear>(id);
			break;
		case RewardType.CHARACTER:
			rewardResource = RulesManager.Instance().GetByID<Rules.Object>(id);
			break;
		case RewardType.AUGMENTOR:
			RewardDescription currentReward = RulesManager.Instance().GetByID<RewardDescription>( id );
			rewardResource = RulesManager.Instance().GetByName<Augmentor>( currentReward.reference );
			break;
		default:
			rewardResource = RulesManager.Instance().GetByID<RewardDescription>(id);
			break;
		}
		
		return rewardResource;
	}
}

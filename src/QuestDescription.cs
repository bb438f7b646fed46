/*
 * Holds XML-serialized data for one kind of quest and creates Quest instances from it. Generate
 * makes a Quest with this id and the given level, and fills its sub-quests and rewards from the
 * optional Loot generators; if a generator is not set, the constructor's empty list is kept.
 */
using Rules;
using GARLETOR;
using TalviNia;
using System.Xml.Serialization;

public class QuestDescription : NamedResource {

	public QuestType type;

	public LocString locName = new LocString ();
	public LocString locDescription = new LocString ();

	public string objective = string.Empty;
	public string objectiveFilter = string.Empty;

	public int progressTarget;

	public Graph progressionGraph;

	public Loot subQuestGenerator;

	public Loot rewardGenerator;

	[XmlElement("condition")]
	public ConditionList conditions = new ConditionList ();

	public Quest Generate ( int level, object target, GARLETORRandom rand = null, int lootGrade = 0 )
	{
		Quest _t = new Quest (id, level);

		if (subQuestGenerator != null) {
			_t.subQuests = Quest.Generate (subQuestGenerator, level, target, rand, lootGrade);
		}

		if (rewardGenerator != null) {
			_t.rewards = Reward.Generate (rewardGenerator, level, target, rand, lootGrade);
		}

		return _t;
	}

	public int GetNumSubQuestForTarget(int level, object target, GARLETORRandom rand = null, int lootGrade = 0)
	{
		// Returns -1 when there is no sub-quest generator; otherwise returns the count from a
		// separate Execute call that is not tied to any Generate call.
		int numSubquestsForTarget = -1;
		if (subQuestGenerator != null) {
			numSubquestsForTarget = subQuestGenerator.Execute (level, target, rand, lootGrade).Count;
		}
		
		return numSubquestsForTarget;
	}
}

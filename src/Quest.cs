/*
 * Holds the live state of one quest: its description id, level, progress so far, and the
 * sub-quests and rewards generated for it. Every static detail is looked up again by id from the
 * QuestDescription in RulesManager on each call. The text helpers take the description's localized
 * strings and fill its $-placeholders with the current progress and the computed target.
 * GetProgress reads progress from CarnEndOfMatchReport data, and UpdateProgress adds that amount
 * to the stored value and clamps it at GetProgressTarget. The static Generate and GenerateAll read
 * Loot results as description names and turn each one into a new quest through
 * QuestDescription.Generate.
 */
using System;
using System.Collections.Generic;
using Rules;
using GARLETOR;
using TalviNia;

public class Quest {

	/// <summary>
	/// Key of the QuestDescription in RulesManager; every description-based method in this class
	/// resolves through it.
	/// </summary>
	public int id { get; set; }
	/// <summary>
	/// The progression graph is evaluated at this level to scale the progress target.
	/// </summary>
	public int level { get; set; }

	/// <summary>
	/// Accumulated progress; UpdateProgress clamps it to the target once it reaches or passes it.
	/// </summary>
	public int progress { get; set; }
	/// <summary>
	/// Added to the description's base progressTarget before the level graph is applied, so the
	/// graph scales it too.
	/// </summary>
	public int progressTargetModifier { get; set; }

	public List<Quest> subQuests { get; set; }
	public List<Reward> rewards { get; set; }

	/// <summary>
	/// Gives id 0, level 1, zero progress and empty lists, so both list properties are non-null
	/// until they are reassigned.
	/// </summary>
	public Quest ()
	{
		id = 0;

		level = 1;

		progress = 0;
		progressTargetModifier = 0;

		subQuests = new List<Quest> ();
		rewards = new List<Reward> ();
	}

	public Quest ( int descID, int questLevel )
	{
		id = descID;
		level = questLevel;

		progress = 0;
		progressTargetModifier = 0;

		subQuests = new List<Quest> ();
		rewards = new List<Reward> ();
	}

	/// <summary>
	/// Returns the description's condition texts with $QUEST_PROGRESS and $QUEST_TARGET replaced by
	/// the current progress and GetProgressTarget(); the target is recomputed for each entry.
	/// </summary>
	public List<string> GetConditionDescriptions()
	{
		QuestDescription desc = RulesManager.Instance().GetByID<QuestDescription> (id);

		List<string> list = desc.conditions.GetRulesLocDescriptions();

		for(int i =0, count = list.Count; i < count; i++)
		{
			list[i] = list[i].Replace("$QUEST_PROGRESS", progress.ToString());
			list[i] = list[i].Replace("$QUEST_TARGET", GetProgressTarget().ToString());
		}
		
		return list;
	}

	/// <summary>
	/// Returns the localized objective text; for KILL quests it is wrapped in the 'killed_desc'
	/// string with ${target} set to that text, and other types return it unchanged.
	/// </summary>
	public string GetObjective()
	{
		QuestDescription desc = RulesManager.Instance().GetByID<QuestDescription> (id);
		string objectiveDesc = LocManager.Instance.GetLocString (desc.objective);
		QuestType questType = desc.type;

		switch(questType)
		{
		case QuestType.KILL:
			objectiveDesc = LocManager.Instance.GetSubstitutedLocString("killed_desc", new string[] { "${target}" }, new object[] { objectiveDesc } );
			break;
		}

		return (objectiveDesc);
	}

	/// <summary>
	/// Builds the localized description: $CONDITION0, $CONDITION1 and so on become the condition
	/// texts by index, and then the progress, target, objective and filter tags are filled.
	/// </summary>
	public string GetLocDescription()
	{		
		QuestDescription desc = RulesManager.Instance().GetByID<QuestDescription> (id);

		string returnString = LocManager.Instance.GetLocString (desc.locDescription.id);

		// Conditions are substituted first, so any $QUEST_PROGRESS or $QUEST_TARGET inside a
		// condition text is also replaced by the steps below.
		List<string> conditionList = desc.conditions.GetRulesLocDescriptions();
		for(int i = 0, count = conditionList.Count; i < count; ++i)
		{
			returnString = returnString.Replace("$CONDITION" + i.ToString(), conditionList[i]);
		}

		//Replace the tags with the values that we expect. We are setup to display only integers, temporarily.
		int progressTarget = GetProgressTarget ();

		returnString = returnString.Replace ("$QUEST_PROGRESS", progress.ToString ());
		returnString = returnString.Replace ("$QUEST_TARGET", progressTarget.ToString ());

		// If the objective is empty the $OBJECTIVE tag stays in the text as written; the filter
		// check below does the same for $FILTER.
		if (!string.IsNullOrEmpty (desc.objective))
		{
			returnString = returnString.Replace ("$OBJECTIVE", LocManager.Instance.GetLocString (desc.objective));
		}

		if (!string.IsNullOrEmpty (desc.objectiveFilter))
		{
			returnString = returnString.Replace ("$FILTER", LocManager.Instance.GetLocString (desc.objectiveFilter));
		}

		return returnString;
	}

	/// <summary>
	/// Same as the parameterless overload, except that $QUEST_TARGET shows the given target instead
	/// of GetProgressTarget().
	/// </summary>
	public string GetLocDescription(int target)
	{
		QuestDescription desc = RulesManager.Instance().GetByID<QuestDescription> (id);
		
		string returnString = LocManager.Instance.GetLocString (desc.locDescription.id);
		
		List<string> conditionList = desc.conditions.GetRulesLocDescriptions();
		for(int i = 0, count = conditionList.Count; i < count; ++i)
		{
			returnString = returnString.Replace("$CONDITION" + i.ToString(), conditionList[i]);
		}
		
		//Replace the tags with the values that we expect. We are setup to display only integers, temporarily.
		returnString = returnString.Replace ("$QUEST_PROGRESS", progress.ToString ());
		returnString = returnString.Replace("$QUEST_TARGET", target.ToString ());
		
		if (!string.IsNullOrEmpty (desc.objective))
		{
			returnString = returnString.Replace ("$OBJECTIVE", LocManager.Instance.GetLocString (desc.objective));
		}
		
		if (!string.IsNullOrEmpty (desc.objectiveFilter))
		{
			returnString = returnString.Replace ("$FILTER", LocManager.Instance.GetLocString (desc.objectiveFilter));
		}
		
		return returnString;
	}

	/// <summary>
	/// Dispatches on runtime type: a CarnEndOfMatchReport gets the report-based count, and any
	/// other value, null included, returns the stored progress.
	/// </summary>
	public int GetProgress ( object evaluationTarget, object target )
	{
		if (evaluationTarget is CarnEndOfMatchReport)
		{
			return GetProgress (evaluationTarget as CarnEndOfMatchReport, target);
		}
		
		return (progress);
	}

	/// <summary>
	/// Counts the progress earned in one match report, but only if the description's conditions
	/// pass for target under "Quest Progress". Example: a KILL quest with objective X and an empty
	/// filter reads reportByCreatureAndDamageType[X]["any"].kill, and if either key is missing it
	/// adds 0.
	/// </summary>
	public int GetProgress ( CarnEndOfMatchReport matchReport, object target )
	{
		int _t = 0;

		QuestDescription desc = RulesManager.Instance().GetByID<QuestDescription> (id, false);

		if ( desc.conditions.Evaluate ("Quest Progress", target, target ) ) {
			switch ( desc.type )
			{
			case QuestType.KILL:
				if ( matchReport.reportByCreatureAndDamageType.ContainsKey( ( desc.objective ) ) )
				{
					string filter = desc.objectiveFilter;
					if ( string.IsNullOrEmpty( filter ) )
					{
						filter = "any";
					}

					Dictionary<string, DamageAndKill> report = matchReport.reportByCreatureAndDamageType[desc.objective];
					if ( report.ContainsKey( filter ) )
					{
						_t += report[filter].kill;
					}
				}
				break;
			case QuestType.DAMAGE:
				if ( matchReport.reportByCreatureAndDamageType.ContainsKey( ( desc.objective ) ) )
				{
					string damageFilter = desc.objectiveFilter;
					if ( string.IsNullOrEmpty( damageFilter ) )
					{
						damageFilter = "any";
					}
					Dictionary<string, DamageAndKill> report = matchReport.reportByCreatureAndDamageType[desc.objective];
					
					
					if ( report.ContainsKey( damageFilter ) )
					{
						// Damage is cast to int, so fractional damage is truncated; for example,
						// 12.9 counts as 12.
						_t += (int)(matchReport.reportByCreatureAndDamageType[desc.objective][damageFilter].damage);
					}
				}
				
				break;
			case QuestType.MISSION:
				// Mission quests score only when the report marks the mission completed;
				// GetMissionProgress then checks the node's tags.
				if ( matchReport.missionCompleted ) {
					_t += GetMissionProgress (matchReport.nodeId, target);
				}

				break;
			default:
				// Unsupported quest types are reported through the callbacks and count as 0.
				RulesManager.Instance().callbacks.Error( "Tried to get the progress with a MatchReport and unsupported type. May need to add type: " + desc.type.ToString() );
				break;
			}
		}
	
		return (_t);
	}

	/// <summary>
	/// Adds GetProgress to progress only while progress is below the target, then clamps the sum.
	/// Example: with target 10 and progress 8, a match worth 5 gives 13, which is stored as 10; a
	/// later call starting at 10 skips evaluation and returns 10.
	/// </summary>
	public int UpdateProgress ( object evaluationTarget, object target )
	{
		int progressTarget = GetProgressTarget ();

		if (progress < progressTarget) {
			progress += GetProgress (evaluationTarget, target);
			if ( progress > progressTarget ) {
				progress = progressTarget;
			}
		}

		return (progress);
	}

	/// <summary>
	/// Returns 1 when the node lookup succeeds, the conditions pass, and the node's tags contain
	/// the objective (or "any" if the objective is empty); otherwise returns 0. A null node gives 0
	/// without evaluating the conditions.
	/// </summary>
	public int GetMissionProgress ( int nodeID, object target )
	{
		QuestDescription desc = RulesManager.Instance().GetByID<QuestDescription> (id, false);
		Node missionNode = RulesManager.Instance().GetByID<Node> (nodeID, true);

		int _t = 0;

		if (missionNode != null) {
			if (desc.conditions.Evaluate ("Quest Progress", target, target)) {
				switch (desc.type) {
				case QuestType.MISSION:
					string tag = desc.objective;
					if (string.IsNullOrEmpty (tag)) {
						tag = "any";
					}

					if (missionNode.tags.Contains (tag)) {
						_t += 1;
					}
					break;
				default:
					RulesManager.Instance().callbacks.Error( "Quest GetMissionProgress: got a Quest type that wasn't of MISSION, it was: " + desc.type.ToString() );
					break;
				}
			}
		}

		return (_t);
	}

	/// <summary>
	/// Target is base progressTarget plus the modifier; if a graph is set, that sum is multiplied
	/// by the graph value at level and truncated to int. Example: base 10, modifier 2 and graph
	/// value 1.3 give (int)15.6, which is 15.
	/// </summary>
	public int GetProgressTarget ()
	{
		QuestDescription desc = RulesManager.Instance().GetByID<QuestDescription> (id, false);

		int _t = desc.progressTarget + progressTargetModifier;

		if (desc.progressionGraph != null) {
			_t = (int)( _t * desc.progressionGraph.Evaluate (level, null) );
		}

		return (_t);
	}

	/// <summary>
	/// Appends the other quest's sub-quests and rewards to this quest's lists; its id, level and
	/// progress are not merged, and its own lists are left unchanged.
	/// </summary>
	public void AddendumQuest ( Quest questInstance )
	{
		subQuests.AddRange (questInstance.subQuests);
		rewards.AddRange (questInstance.rewards);
	}

	/// <summary>
	/// Rolls the loot table and turns each returned name into a quest through its QuestDescription;
	/// names with no description are reported and skipped, so the result can be shorter than the
	/// roll.
	/// </summary>
	public static List<Quest> Generate ( Loot loot, int level, object target, GARLETORRandom rand = null, int lootGrade = 0 )
	{
		List<Quest> _t = new List<Quest>();

		List<string> names = loot.Execute (level, target, rand, lootGrade);
		for (int i = 0, count = names.Count; i < count; ++i) {
			string name = names [i];

			QuestDescription desc = RulesManager.Instance().GetByName<QuestDescription> (name, false);

			if (desc != null) {
				_t.Add (desc.Generate (level, target, rand, lootGrade));
			} else {
				RulesManager.Instance().callbacks.Error( "Tried to get a bad Quest of the name: " + name );
			}
		}

		return (_t);
	}

	/// <summary>
	/// Works like Generate but takes every loot entry through GetEverything(null, null) instead of
	/// a roll; rand and lootGrade are still passed to each description's Generate.
	/// </summary>
	public static List<Quest> GenerateAll ( Loot loot, int level, object target, GARLETORRandom rand = null, int lootGrade = 0 )
	{
		List<Quest> _t = new List<Quest>();
		
		List<string> names = loot.GetEverything(null, null);
		for (int i = 0, count = names.Count; i < count; ++i) {
			string name = names [i];
			
			QuestDescription desc = RulesManager.Instance().GetByName<QuestDescription> (name, false);
			
			if (desc != null) {
				_t.Add (desc.Generate (level, target, rand, lootGrade));
			} else {
				RulesManager.Instance().callbacks.Error( "Tried to get a bad Quest of the name: " + name );
			}
		}
		
		return (_t);
	}
	
	/// <summary>
	/// Returns the QuestDescription that id points at.
	/// </summary>
	public QuestDescription GetData()
	{
		return RulesManager.Instance().GetByID<QuestDescription>(id);
	}
}

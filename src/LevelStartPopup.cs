/*
 * A screen shown at level start that displays the current node's name, the score needed for the
 * third star and the active gameplay modifiers, then pops itself after m_timeToShow seconds.
 * OnPush fills the labels once, and Update adds frame time until the timeout is reached.
 */
using System.Collections.Generic;
using UnityEngine;
using Rules;

public class LevelStartPopup : UIScreen
{
	#region variables

	/// <summary>
	/// The mission name label.
	/// </summary>
	[SerializeField]
	UILabel m_missionNameLabel = null;

	/// <summary>
	/// The mission score goal label.
	/// </summary>
	[SerializeField]
	UILabel m_missionScoreGoalLabel = null;

	[SerializeField]
	List<GameModeHelper> gameModes = null;

	/// <summary>
	/// Truncated to whole seconds before the comparison in Update; for example, with 5 to show, the
	/// popup pops on the first frame at or after 5.0 seconds.
	/// </summary>
	float m_timeShown = 0f;

	[SerializeField]
	int m_timeToShow = 5;
	#endregion variables

	#region main methods

	public override void OnPush()
	{
		base.OnPush();
		RefreshLevelInfoForCurrentLevel();
	}

	void RefreshLevelInfoForCurrentLevel()
	{
		m_missionNameLabel.text = TalviNia.LocManager.Instance.GetLocString(Singleton<GameManager>.Instance.SessionData.currentNode.locName.id);

		int[] missionStarThreshold = Utilities.LevelHelper.ComputeStarThresholdsForCurrentMission(((int)Singleton<GameManager>.Instance.SessionData.currentChallengeIndex));
		// Index 2 of the threshold array is the score goal, so the array must hold at least three
		// entries.
		int scorethreshold3Star = missionStarThreshold[2];

		m_missionScoreGoalLabel.text = Rules.RulesManager.Instance().callbacks.GetDisplayNumber(scorethreshold3Star);

		RefreshMissionModifiers();
	}

	void RefreshMissionModifiers()
	{
		List<ChallengeGameplay> activeGamePlay = Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay;

		// Each pre-placed slot shows the modifier at the same index, and slots past the session's
		// modifier count are hidden; modifiers past the slot count are not shown.
		for (int i = 0; i < gameModes.Count; ++i)
		{
			if (i < activeGamePlay.Count)
			{
				gameModes[i].SetGameplayModifier(activeGamePlay[i]);
				gameModes[i].gameObject.SetActive(true);
			}
			else
			{
				gameModes[i].gameObject.SetActive(false);
			}
		}
	}

	void Update()
	{
		m_timeShown += Time.deltaTime;
		if( (int)m_timeShown >= m_timeToShow )
		{
			PopMe();
		}
	}

	#endregion main methods
}

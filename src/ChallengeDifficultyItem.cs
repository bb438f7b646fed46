/*
 * Fills one challenge card for a challenge index from 0 to 2. RefreshFromLevelResultsStats decides
 * locked or unlocked from the stars on the previous challenge and shows either stars or an unlock
 * hint. It then updates star thresholds and rewards in both cases. SetChallengeDifficultyText
 * labels the card with a difficulty band taken from the current session's scene and mission.
 */
using UnityEngine;
using carnage.common.services.players;

public class ChallengeDifficultyItem : MonoBehaviour 
{
	/// <summary>
	/// Indexed by challenge index (0, 1, 2); these localization keys serve as the card title and as
	/// the values substituted into the unlock hint.
	/// </summary>
	private string[] m_metalIds = new string[]{"bronze_id", "silver_id", "gold_id"};
	
	/// <summary>
	/// One difficulty band whose percentLow and percentHigh are both inclusive, so a value on a
	/// shared boundary takes whichever band comes first in difficultyTextData.
	/// </summary>
	[System.Serializable]
	public class ChallengeDifficultyTextData
	{
		public float percentLow;
		public string locID = string.Empty;
		public Color color = Color.white;
		public float percentHigh = 100f;
	}
	
	[SerializeField]
	private UILabel m_challengeNameLabel;
	[SerializeField]
	private UILabel m_challengeNameDifficultyLabel;
	[SerializeField]
	private UILabel m_unlockDifficultyLabel;
	[SerializeField]
	private CampaignNodeStarsContainer m_starsContainer;
	[SerializeField]
	private GameObject m_lockedStateObject;
	[SerializeField]
	private UISprite[] m_backgroundColorSprites;
	
	[SerializeField]
	private ChallengeRewards m_challengeRewards;
	
	[SerializeField]
	private ChallengeDifficultyTextData[] difficultyTextData = new ChallengeDifficultyTextData[0];
	
	public void RefreshFromLevelResultsStats(LevelProgress lrs, int challengeIndex)
	{
		m_challengeNameLabel.text = TalviNia.LocManager.Instance.GetLocString(m_metalIds[challengeIndex]);
		
		SetChallengeDifficultyText(challengeIndex);
		
		// Challenge 0 is always open; any other index opens only when the one before it has
		// exactly 3 stars, e.g. index 2 with silver at 2 stars stays locked.
		if(challengeIndex == 0 || lrs.GetStarsForChallengeIndex(challengeIndex - 1) == 3)
		{
			m_lockedStateObject.SetActive(false);
			
			m_starsContainer.SetCampaignStars(lrs.GetStarsForChallengeIndex(challengeIndex), 0, (CampaignNodeStarsContainer.CampaignStarType)challengeIndex);
			
			// Assumes three background sprites, one per challenge; only the sprite matching this
			// index stays visible.
			for(int i = 0; i < 3; ++i)
				m_backgroundColorSprites[i].gameObject.SetActive(i == challengeIndex);
		}
		else
		{
			m_lockedStateObject.SetActive(true);
			
			// Substitutes the previous metal key and this one, e.g. index 1 gets bronze and
			// silver; challengeIndex is at least 1 here because index 0 never locks.
			m_unlockDifficultyLabel.text = TalviNia.LocManager.Instance.GetSubstitutedLocString("unlock_next_difficulty_id", 
				new string[]{"${stars_color_to_get}", "${stars_color_to_unlock}"}, 
				new object[]{m_metalIds[challengeIndex - 1], m_metalIds[challengeIndex] },
				true
			);
		}
		
		// Runs for locked and unlocked cards alike, so a locked card still shows thresholds and
		// rewards.
		m_starsContainer.SetStarScoresThresholds(Utilities.LevelHelper.ComputeStarThresholdsForCurrentMission(challengeIndex));
		
		m_challengeRewards.RefreshChallengeRewardsForCurrentNode(challengeIndex);
	}
	
	public void SetChallengeDifficultyText(int challengeIndex)
	{
		Rules.Scene curScene = Rules.RulesManager.Instance().GetByName<Rules.Scene>(Singleton<GameManager>.Instance.SessionData.sceneDefinitionName, true);
		
		Rules.Challenge curChallenge = Singleton<GameManager>.Instance.SessionData.currentMission.challengeList[challengeIndex];
			
		// Effective level is the scene's base level plus the per-challenge modifier, which the
		// session turns into a percent difficulty.
		int levelForScene = curScene.level + curChallenge.missionLevelModifier;

		float percentDiff = Singleton<GameManager>.Instance.SessionData.GetPercentDifficultyToContent(levelForScene);
		
		// The first matching band wins; if no band contains percentDiff, the label keeps its
		// previous text and color.
		foreach(ChallengeDifficultyTextData cditd in difficultyTextData)
		{
			if(percentDiff >= cditd.percentLow && percentDiff <= cditd.percentHigh)
			{
				m_challengeNameDifficultyLabel.text = "(" + TalviNia.LocManager.Instance.GetLocString(cditd.locID) + ")";
				m_challengeNameDifficultyLabel.color = cditd.color;
				break;
			}
		}
	}
}

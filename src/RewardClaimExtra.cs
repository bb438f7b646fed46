/*
 * Shows one reward cell of the timed quest. SetReward stores the reward and its index when the
 * cell is added, and Start reads them later. Start sets the label and applies button, new and
 * collected states in that order. OnDisable removes the new state.
 */
using UnityEngine;
using carnage.common.services.carnquest;

public class RewardClaimExtra : MonoBehaviour
{

	//inspector
	public UILabel m_QuestRewardLabel;

	//private
	private int m_index;
	private Reward m_reward;
	private RewardInstanceGUI m_rewardGUI;


	// Use this for initialization
	void Start()
	{
		CarnTimedQuestDTO timedQuestsDTO = CarnageOnlineManager.Instance.Client.QuestsClient.GetQuest(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.id);
		// For index 0 of three rewards, the label reads "1/3".
		m_QuestRewardLabel.text = (m_index + 1) + "/" + timedQuestsDTO.GetNumOfReward();
		m_rewardGUI = GetComponentInChildren<RewardInstanceGUI>();
		m_rewardGUI.SetReward(m_reward, 1);
		m_rewardGUI.SetState(RewardInstanceGUI.RewardState.buttonState);
		// States are applied in order (button, then new, then collected), so a collected reward
		// also gets the collected state after the others.
		if (QuestManager.Instance.isNew)
		{
			m_rewardGUI.SetState(RewardInstanceGUI.RewardState.newState);
		}

		if (timedQuestsDTO.isCollected(m_index))
		{
			m_rewardGUI.SetState(RewardInstanceGUI.RewardState.collectedState);
		}
	}

	void OnDisable()
	{
		if (m_rewardGUI != null)
		{
			m_rewardGUI.RemoveState(RewardInstanceGUI.RewardState.newState);
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void SetReward(Reward reward, int index)
	{
		m_index = index;
		m_reward = reward;
	}
}

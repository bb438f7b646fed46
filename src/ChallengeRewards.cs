/*
 * Rebuilds the reward row for one challenge of the current mission. It destroys the old reward
 * objects, then lets the challenge generate rewards from the mission id, the node's difficulty
 * level for that challenge and the player's inventory object. It adds one prefab instance per
 * reward to the grid and lays the grid out.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeRewards : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_challengeRewardsGrid;
	
	[SerializeField]
	private GameObject m_rewardPrefab;
	
	private List<GameObject> m_rewardsGameObjects = new List<GameObject>();
	
	public void RefreshChallengeRewardsForCurrentNode(
		int challengeIndex
		)
	{
		foreach (GameObject rewardBase in m_rewardsGameObjects)
		{
			// DestroyImmediate removes them now; a deferred Destroy would leave them as grid
			// children during the Reposition below.
			GameObject.DestroyImmediate(rewardBase);
		}
		m_rewardsGameObjects.Clear();
		
		var gid = Singleton<GameManager>.Instance;
		
		var challenge = gid.SessionData.currentMission.challengeList[challengeIndex];
		
		var rewards = challenge.GenerateRewards(
			Singleton<GameManager>.Instance.SessionData.currentMission.id,
			Singleton<GameManager>.Instance.SessionData.currentNode.GetMissionDifficultyLevel(0,challengeIndex),
			Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go);
		
		var reward = rewards;
		int count = rewards.Count;
		for (int i = 0; i < count; i++)
		{
			var g = NGUITools.AddChild(m_challengeRewardsGrid.gameObject, m_rewardPrefab);
			m_rewardsGameObjects.Add(g);
			var rigui = g.GetComponent<RewardInstanceGUI>();
			rigui.SetReward(reward[i], 1);
		}
		m_challengeRewardsGrid.Reposition();
	}
}

/*
 * Passes the chest animation's completion on to its RewardClaimChest.
 */
using UnityEngine;

public class RewardClaimChestAnim : MonoBehaviour {
    public RewardClaimChest claimChest;

	public void ChestAnimationComplete()
    {
        claimChest.AnimationComplete();
    }
}

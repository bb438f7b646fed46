/// <summary>
/// Shows one day's reward slot and can play a slot-machine roll before revealing the server's
/// reward. SetState toggles the button and the collected, current and future objects to match the
/// state. Roll builds numFlipPreview local preview rewards, shows the spinning object and sets the
/// animator's flipping bool. Each RollFlip or RollFlipClosing call counts one flip, plays the sound
/// and shows preview flips modulo numFlipPreview, speeding the animator up through the first half
/// of numTimesToFlip and slowing it after (defaults: faster on flips 1 to 14, slower on 15 to 27).
/// After numTimesToFlip, and only once SetFinalRewardFromServer has run, the final reward shows and
/// RollFlipFinal resets the slot.
/// </summary>
public class DailyReward : UnityEngine.MonoBehaviour
{
	private string sfxName = "aud_ui_item1_v1";

	public UISprite rewardSprite;

	public UISprite rewardFrame;

	public UISprite rewardSpriteBackground;

	public UnityEngine.GameObject collectedState;

	public UnityEngine.GameObject currentState;

	public UnityEngine.GameObject futureState;

	public UnityEngine.GameObject spinningState;

	public UILabel dayLabel;

	public UILabel amountLabel;

	public UIButton button;

	public DailyRewardState dailyRewardState = DailyRewardState.Current;

	public UnityEngine.Animator animator;

	public bool isRolling;

	public int numFlipPreview = 7;

	public int numTimesToFlip = 28;

	public float flipAcceleration = 0.05f;

	public float flipDeceleration = 0.07f;

	private Rules.SFXTrigger sfxTrigger;

	private Reward finalReward;

	private Reward[] previewRewards;

	private int flips;

	public bool heardBackFromServer;

	public void Start()
	{
		sfxTrigger = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>(sfxName, true);
	}

	public void Claimed()
	{
		SetState(DailyRewardState.Collected);
	}

	public void SetReward(Reward reward)
	{
		WargearIconHelper.SetIcon(rewardSprite, reward.GetIcon());
		WargearIconHelper.SetFrameBorder(rewardFrame, reward.GetRarity());
		rewardSpriteBackground.color = Singleton<GameManager>.Instance.SessionData.rarityColors.GetFrameColor(reward.GetRarity());
		amountLabel.text = reward.GetName();
		amountLabel.color = Singleton<GameManager>.Instance.SessionData.rarityColors.GetNameColor(reward.GetRarity());
	}

	public void Roll(Rules.Loot sourceLoot)
	{
		isRolling = true;
		button.SetState(UIButtonColor.State.Disabled, immediate: true);
		previewRewards = new Reward[numFlipPreview];

		for (int i = 0; i < numFlipPreview; i++)
		{
			var loot = Reward.Generate(sourceLoot,
				CarnageOnlineManager.Instance.Client.ActiveCharacterLevel,
				Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go,
				Rules.RulesManager.random);

			previewRewards[i] = loot[0];
		}
		if (futureState != null)
		{
			futureState.SetActive(value: false);
		}
		if (currentState != null)
		{
			currentState.SetActive(value: false);
		}
		if (spinningState != null)
		{
			spinningState.SetActive(value: true);
		}
		if (amountLabel != null)
		{
			amountLabel.gameObject.SetActive(value: false);
		}
		animator.speed = 1f;
		animator.SetBool("flipping", value: true);
	}

	public void RollFlip()
	{
		if (!isRolling)
		{
			return;
		}
		flips++;

		if (sfxTrigger != null)
		{
			Singleton<Audio.AudioManager>.Instance.QueueSFX(sfxTrigger, null, null, null);
		}
		if (flips >= numTimesToFlip)
		{
			return;
		}
		int previewIndex = flips % numFlipPreview;
		WargearIconHelper.SetIcon(rewardSprite, previewRewards[previewIndex].GetIcon());
		WargearIconHelper.SetFrameBorder(rewardFrame, previewRewards[previewIndex].GetRarity());
		rewardSpriteBackground.color = Singleton<GameManager>.Instance.SessionData.rarityColors.GetFrameColor(previewRewards[previewIndex].GetRarity());
		
		if (flips <= numTimesToFlip / 2)
		{
			animator.speed += flipAcceleration;
		}
		else
		{
			animator.speed -= flipDeceleration;
		}
	}

	public void RollFlipClosing()
	{
		if (!isRolling)
		{
			return;
		}
		flips++;

		if (sfxTrigger != null)
		{
			Singleton<Audio.AudioManager>.Instance.QueueSFX(sfxTrigger, null, null, null);
		}
		if (flips < numTimesToFlip || !heardBackFromServer)
		{
			int previewIndex = flips % numFlipPreview;
			WargearIconHelper.SetIcon(rewardSprite, previewRewards[previewIndex].GetIcon());
			WargearIconHelper.SetFrameBorder(rewardFrame, previewRewards[previewIndex].GetRarity());
			rewardSpriteBackground.color = Singleton<GameManager>.Instance.SessionData.rarityColors.GetFrameColor(previewRewards[previewIndex].GetRarity());
			if (flips >= numTimesToFlip)
			{
				return;
			}
			if (flips <= numTimesToFlip / 2)
			{
				animator.speed += flipAcceleration;
			}
			else
			{
				animator.speed -= flipDeceleration;
			}
		}
		else if (heardBackFromServer)
		{
			WargearIconHelper.SetIcon(rewardSprite, finalReward.GetIcon());
			WargearIconHelper.SetFrameBorder(rewardFrame, finalReward.GetRarity());
			rewardSpriteBackground.color = Singleton<GameManager>.Instance.SessionData.rarityColors.GetFrameColor(finalReward.GetRarity());
			animator.SetBool("flipping", value: false);
		}
	}

	public void RollFlipFinal()
	{
		if (flips >= numTimesToFlip && heardBackFromServer)
		{
			heardBackFromServer = false;
			isRolling = false;
			SetReward(finalReward);
			if (spinningState != null)
			{
				spinningState.SetActive(value: false);
			}
			if (amountLabel != null)
			{
				amountLabel.gameObject.SetActive(value: true);
			}
			switch (dailyRewardState)
			{
				case DailyRewardState.Current:
					button.enabled = true;
					button.SetState(UIButtonColor.State.Normal, immediate: true);
					if (currentState != null)
					{
						currentState.SetActive(value: true);
					}
					break;
				case DailyRewardState.Future:
					if (futureState != null)
					{
						futureState.SetActive(value: true);
					}
					break;
			}
			flips = 0;
		}
	}

	public void SetFinalRewardFromServer(Reward reward)
	{
		finalReward = reward;
		heardBackFromServer = true;
	}

	public void SetState(DailyRewardState state)
	{
		dailyRewardState = state;

		switch (state)
		{
			case DailyRewardState.Collected:
				button.enabled = false;
				button.SetState(UIButtonColor.State.Disabled, immediate: true);
				collectedState.SetActive(value: true);
				if (futureState != null)
				{
					futureState.SetActive(value: false);
				}
				if (currentState != null)
				{
					currentState.SetActive(value: false);
				}
				break;
			case DailyRewardState.Current:
				button.enabled = true;
				button.SetState(UIButtonColor.State.Normal, immediate: true);
				collectedState.SetActive(value: false);
				if (futureState != null)
				{
					futureState.SetActive(value: false);
				}
				if (currentState != null)
				{
					currentState.SetActive(value: true);
				}
				break;
			case DailyRewardState.Future:
				button.enabled = false;
				button.SetState(UIButtonColor.State.Disabled, immediate: true);
				collectedState.SetActive(value: false);
				if (futureState != null)
				{
					futureState.SetActive(value: true);
				}
				if (currentState != null)
				{
					currentState.SetActive(value: false);
				}
				break;
		}
	}
}

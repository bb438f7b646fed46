/*
 * Handles the main player's respawn button. OnEnable caches the player's components and shows
 * either the free respawns left or the premium cost, then hooks the click handler once. A click
 * respawns at once if a free respawn remains. Otherwise, if enough hard currency is held, it asks
 * the server first and respawns only on a successful response. Each frame, Update tints the button
 * red when a respawn can be taken and white when it cannot.
 */
using UnityEngine;
using System.Collections.Generic;
using carnage.common.services.carnmatch;

/*
 * Respawns the main player, using a free respawn or paying premium currency 
 */
public class RespawnButton : MonoBehaviour
{
	public List<GameObject> RespawnShowUIObjects;
	
	public UILabel respawnCostLabel;
	public UILabel freeRespawnsLeftLabel;

	public GameObject freeRespawnsText;
	
	private int respawnCost;
	public UISprite respawnButtonBackground;
	public UISprite currencyIcon;
	private GameplayStatTracker gst;
	private CombatData playerCombatData;
	private AnimationController playerAnimationController;
	private MovementController playerMC;
	private Rules.RulesMixin playerRM;

	/// <summary>
	/// Keeps RespawnPlayer from being added to onClick again each time the button is re-enabled.
	/// </summary>
	private bool initialized;

	void OnEnable() 
	{
		// The setup below needs the level's main player; if LevelManager does not exist, the
		// button is left unconfigured and no click handler is hooked.
		if (LevelManager.Exists)
		{
			currencyIcon.gameObject.SetActive(false); 
			respawnCostLabel.gameObject.SetActive(false);

			playerCombatData = LevelManager.Instance.MainPlayer.combatData;
			playerAnimationController = LevelManager.Instance.MainPlayer.go.GetComponent<AnimationController>();
			playerMC = LevelManager.Instance.MainPlayer.movementController;
			playerRM = LevelManager.Instance.MainPlayer.combatData.rulesMixin;

			// The Respawns modifier is truncated to an int and read as the number of free respawns
			// left.
			int numRespawnsLeft = (int)playerRM.GetModifier(Rules.ModifierType.Respawns);
			if (numRespawnsLeft > 0)
			{
				freeRespawnsLeftLabel.text = numRespawnsLeft.ToString();
			}
			else
			{
				SetupPremiumCost();
			
				gst = LevelManager.Instance.MainPlayer.go.GetComponent<GameplayStatTracker>();
				Rules.GameplayData gameplayData = Rules.RulesManager.Instance().GetByName<Rules.GameTuningData>("GlobalTuningData", true).gameplayData;
				// The cost grows with each death in the level. Example: a base cost of 10, a scale
				// of 2 and 3 deaths gives 10 + 10 × (3 − 1) × 2 = 50. On the first death the extra
				// term is zero, so the cost is the base.
				respawnCost = (gameplayData.respawnInGameCost + (gameplayData.respawnInGameCost * (gst.LevelDeaths - 1) * gameplayData.respawnInGameCostScalePerUse));
			
				if (respawnCostLabel != null)
				{
					respawnCostLabel.text = respawnCost.ToString();
				}
			}

			if (!initialized)
			{
				UIEventListener.Get(gameObject).onClick += RespawnPlayer;
				initialized = true;
			}
		}
	}
	
	/// <summary>
	/// Respawns the player for free if possible, otherwise asks the server to respawn for premium currency
	/// </summary>
	/// <param name="go">Go.</param>
	public void RespawnPlayer(GameObject go)
	{
		// A free respawn wins over paying. If there is neither a free respawn nor enough hard
		// currency, the click does nothing.
		if (LevelManager.Instance.MainPlayer.combatData.rulesMixin.GetModifier(Rules.ModifierType.Respawns) > 0)
		{
			RespawnPlayerSuccess();
		}
		else if (respawnCost <= CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.Hard))
		{
			// The request goes out through the dispatcher with the given message and title keys.
			// The respawn happens only in the success handler, after the server confirms.
			Singleton<LucyRequestDispatcher>.Instance.Call<RespawnPlayerResponse>(
				CarnageOnlineManager.Instance.Client.MatchesClient.RespawnPlayer().WithSuccessHandler(RespawnPlayerSuccess),
				"lucyDiedInAFireMessage", 
				"lucyDiedInAFireTitle",
				false);
		}
	}

	void Update()
	{
		// With a free respawn available, the button is always red, and the premium cost display is
		// not touched.
		if (LevelManager.Instance.MainPlayer.combatData.rulesMixin.GetModifier(Rules.ModifierType.Respawns) > 0)
		{
			respawnButtonBackground.color = Color.red;
			return;
		}

		int numHard = CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.Hard);
		
		SetupPremiumCost();

		// Red means the stored cost can be paid now. For example, a cost of 50 with 40 hard
		// currency shows white.
		if (respawnCost <= numHard)
		{
			respawnButtonBackground.color = Color.red;
		}
		else
		{
			respawnButtonBackground.color = Color.white;
		}
	}
	
	private void RespawnPlayerSuccess(RespawnPlayerResponse resp)
	{
		if (resp.success)
		{
			RespawnPlayerSuccess();
		}
	}
	
	private void RespawnPlayerSuccess()
	{
		Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs());
		
		// The order matters: revive the combat data, clear the knockout animation, set path
		// following, and turn the collider back on before statuses and events are applied.
		playerCombatData.Respawn();
		playerAnimationController.ForceInput<bool>("KnockOut", false);	
		playerMC.SetMovementBehaviour<MovementFollowPath>();
		playerMC.GetComponent<Collider>().enabled = true;
		
		Singleton<GameManager>.Instance.SessionData.levelResultsData.respawnCount++;
		
		CarnageLeanplum.VirtualCurrencyEvent(GameConst.Currency.Hard,respawnCost, "Respawn");
	
		// reapply our short term status effects to insure we are on healed
		foreach (Rules.Status status in playerCombatData.objectDescription.ObjectDefinitionReference.statusList)
		{
			// Statuses that persist through death are still active, so only the others are added
			// again.
			if (status.persistDeath)
				continue;
			
			// Statuses from the object definition are added with level -1, while wargear statuses
			// below use the wargear's own level.
			playerRM.AddStatus(status, (object)LevelManager.Instance.MainPlayer.go, (object)LevelManager.Instance.MainPlayer.go, -1);
		}

		WargearManager wargearManager = playerCombatData.GetComponent<WargearManager>();
		for (int idx = 0, count = wargearManager.equippedGear.Count; idx < count; ++idx)
		{
			Rules.WargearInstance wargear = wargearManager.equippedGear[idx];
			for (int ex = 0, extent = wargear.desc.statusList.Count; ex < extent; ++ex)
			{
				Rules.Status status = wargear.desc.statusList[ex];
				if (status.persistDeath)
					continue;

				playerRM.AddStatus(status, (object)LevelManager.Instance.MainPlayer.go, (object)LevelManager.Instance.MainPlayer.go, wargear.level);
			}

			if (wargear.desc.dedicatedStatus != null && !wargear.desc.dedicatedStatus.persistDeath)
			{
				playerRM.AddStatus(wargear.desc.dedicatedStatus, (object)LevelManager.Instance.MainPlayer.go, (object)LevelManager.Instance.MainPlayer.go, wargear.level);
			}
		}

		// "disable_ai" and "respawn" are fired before the death popup closes and the hidden UI
		// comes back, and "spawn" is fired last.
		playerRM.OnEvent("disable_ai", LevelManager.Instance.MainPlayer.go, LevelManager.Instance.MainPlayer.go);
		playerCombatData.rulesMixin.OnEvent("respawn", playerCombatData.gameObject, playerCombatData.gameObject);
		
		ScreenManager.Instance.PopScreen<YouAreDeadPopup>();
		
		int widgetLen = RespawnShowUIObjects.Count;
		for (int idx = 0; idx < widgetLen; ++idx)
		{
			RespawnShowUIObjects[idx].SetActive(true);
		}

		playerCombatData.rulesMixin.OnEvent("spawn", playerCombatData.gameObject, playerCombatData.gameObject);
	}

	/// <summary>
	/// Switches the display from free respawns to the currency icon and cost label. Update calls it
	/// every frame whenever no free respawn remains.
	/// </summary>
	void SetupPremiumCost()
	{
		currencyIcon.gameObject.SetActive(true); 
		respawnCostLabel.gameObject.SetActive(true);
		freeRespawnsText.SetActive(false); 
		freeRespawnsLeftLabel.gameObject.SetActive(false);
	}
}

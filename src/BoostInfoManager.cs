/*
 * Shows, for the grenade, rage and health pack boosts, whether each is still available, and keeps
 * each remaining count in its label. On registration with the TransitionManager, the class waits
 * for OnLoadingSceneComplete. That callback shows the enabled parents, hides the disabled ones,
 * caches each boost's UIButton and the main player's CombatData and GameplayInputHandler, and then
 * sets initaialized. From then on, Update polls BoostCombatHelpers every frame for each boost's
 * in-game count. When a count reaches zero, that boost is switched to its disabled parent. Update
 * also shows or hides the controller button callouts to match whether a controller is connected.
 */
using UnityEngine;
using System;

/*
 * Syncs our in-game boosts (temp fix), and displays that are being used as we activate them 
 */
public class BoostInfoManager : MonoBehaviour, TransitionListener
{
	
	public GameObject DisabledGrenadeParent;
	public GameObject DisabledRageParent;
	public GameObject DisabledHealthPackParent;

	public GameObject EnabledGrenadeParent;
	public GameObject EnabledRageParent;
	public GameObject EnabledHealthPackParent;

	public GameObject GrenadeButtonCallout;
	public GameObject RageButtonCallout;
	public GameObject HealthPackButtonCallout;

	public UILabel GrenadeInventoryLabel;
	public UILabel RageInventoryLabel;
	public UILabel HealthPackInventoryLabel;

	/// <summary>
	/// Filled in OnLoadingSceneComplete from the UIButton on each enabled parent's own parent.
	/// Update turns one off when its boost count reaches zero.
	/// </summary>
	private UIButton healthPackButton;
	private UIButton grenadeButton;
	private UIButton rageButton;

	private CombatData mainPlayerCD;
	private GameplayInputHandler inputHandler;
	
	/// <summary>
	/// Stays false until OnLoadingSceneComplete has cached the buttons and combat data, so Update
	/// cannot touch them before they exist.
	/// </summary>
	private bool initaialized;

	void Start()
	{
		// Without this registration, OnLoadingSceneComplete is never called, initaialized stays
		// false, and Update returns at once every frame.
		Singleton<TransitionManager>.Instance.Register(this);
	}
	
	/// <summary>
	/// Continuously updating to insure spent boosts are reflected in both menus
	/// </summary>
	void Update() 
	{
		// The whole frame's work runs inside a named benchmark scope, which is disposed when the
		// using block ends.
		using (TalviNia.Benchmark.Start("BoostInfoManager:Update"))
		{
			if (!initaialized)
			{
				return;
			}

			// if our parent is laying around, start precessing it
			if (EnabledGrenadeParent != null)
			{
				// After a boost hits zero, its enabled parent is inactive, so this block is
				// skipped for the rest of the scene. Nothing in this class switches a boost back
				// on.
				if (EnabledGrenadeParent.activeSelf)
				{
					// turn off the enabled button when 0 remaing
					if (BoostCombatHelpers.GetNumInGameBoosts(mainPlayerCD, "grenade") <= 0)
					{
						grenadeButton.enabled = false;
						EnabledGrenadeParent.SetActive(false);
						DisabledGrenadeParent.SetActive(true);
						if (GrenadeInventoryLabel != null)
						{
							GrenadeInventoryLabel.text = "x0";
						}
					}
					else
					{
						// if we are still not zero, just refresh the count
						if (GrenadeInventoryLabel != null)
						{
							// The count is fetched again and put after an "x". For example, 2
							// grenades left shows "x2".
							GrenadeInventoryLabel.text = "x" + BoostCombatHelpers.GetNumInGameBoosts(mainPlayerCD, "grenade");
						}
					}
				}
			}
		
			// if our parent is laying around, start precessing it
			if (EnabledRageParent != null)
			{
				if (EnabledRageParent.activeSelf)
				{
					// turn off the enabled button when 0 remaing
					if (BoostCombatHelpers.GetNumInGameBoosts(mainPlayerCD, "rage") <= 0)
					{
						rageButton.enabled = false;
						EnabledRageParent.SetActive(false);
						DisabledRageParent.SetActive(true);
						if (RageInventoryLabel != null)
						{
							RageInventoryLabel.text = "x0";
						}
					}
					else
					{
						// if we are still not zero, just refresh the count
						if (RageInventoryLabel != null)
						{
							RageInventoryLabel.text = "x" + BoostCombatHelpers.GetNumInGameBoosts(mainPlayerCD, "rage");
						}
					}
				}
			}
		
			// if our parent is laying around, start precessing it
			if (EnabledHealthPackParent != null)
			{
				if (EnabledHealthPackParent.activeSelf)
				{
					// turn off the enabled button when 0 remaing
					if (BoostCombatHelpers.GetNumInGameBoosts(mainPlayerCD, "healthPack") <= 0)
					{
						healthPackButton.enabled = false;
						EnabledHealthPackParent.SetActive(false);
						DisabledHealthPackParent.SetActive(true);
						if (HealthPackInventoryLabel != null)
						{
							HealthPackInventoryLabel.text = "x0";
						}
					}
					else
					{
						// if we are still not zero, just refresh the count
						if (HealthPackInventoryLabel != null)
						{
							HealthPackInventoryLabel.text = "x" + BoostCombatHelpers.GetNumInGameBoosts(mainPlayerCD, "healthPack");
						}

					}
				}
			}

			

			// Stays null when LevelManager was missing or had no main player combat data at load
			// time. In that case the callouts are left as they are.
			if (inputHandler != null)
			{
				if (inputHandler.IsControllerConnected())
				{
					if (GrenadeButtonCallout != null)
					{
						GrenadeButtonCallout.SetActive(true);
					}
		
					if (RageButtonCallout != null)
					{
						RageButtonCallout.SetActive(true);
					}
		
					if (HealthPackButtonCallout != null)
					{
						HealthPackButtonCallout.SetActive(true);
					}
				}
				else
				{
					if (GrenadeButtonCallout != null)
					{
						GrenadeButtonCallout.SetActive(false);
					}
		
					if (RageButtonCallout != null)
					{
						RageButtonCallout.SetActive(false);
					}
		
					if (HealthPackButtonCallout != null)
					{
						HealthPackButtonCallout.SetActive(false);
					}
				}
			}
		}
	}
	
	public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
	{
		// Runs only if this listener is still registered when the scene unloads. It logs an error
		// and returns NoOpAndForget.
		GARLETORDebug.LogError("BoostInfoManager was still in transition listeners when level was unloaded... WTF?!");
		return TransitionManager.AsyncLoadOp.NoOpAndForget;
	}

	public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
	{
		// Has nothing to load for the scene, so it returns NoOp.
		return TransitionManager.AsyncLoadOp.NoOp;
	}

	public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
	{
		Rules.GameplayData gameplayData = Rules.GameTuningData.Get().gameplayData;
		if (EnabledHealthPackParent != null)
		{
			EnabledHealthPackParent.SetActive(true);
			// The UIButton is looked up on the parent of the enabled parent, so the hierarchy must
			// keep the enabled group directly under the button object.
			healthPackButton = EnabledHealthPackParent.transform.parent.gameObject.GetComponent<UIButton>();	
		}
		else
		{
			GARLETORDebug.LogError("<!> Object Reference is NULL! EnabledHealthPackParent does not exist but is trying to be used.");
		}
		
		if (EnabledGrenadeParent != null)
		{
			EnabledGrenadeParent.SetActive(true);
			grenadeButton = EnabledGrenadeParent.transform.parent.gameObject.GetComponent<UIButton>();	
		}
		else
		{
			GARLETORDebug.LogError("<!> Object Reference is NULL! EnabledGrenadeParent does not exist but is trying to be used.");
		}

		if (EnabledRageParent != null)
		{
			EnabledRageParent.SetActive(true);
			rageButton = EnabledRageParent.transform.parent.gameObject.GetComponent<UIButton>();	
		}
		else
		{
			GARLETORDebug.LogError("<!> Object Reference is NULL! EnabledRageParent does not exist but is trying to be used.");
		}

		if (DisabledGrenadeParent != null)
		{
			DisabledGrenadeParent.SetActive(false);
		}
		else
		{
			GARLETORDebug.LogError("<!> Object Reference is NULL! DisabledGrenadeParent does not exist but is trying to be used.");
		}
        	
		if (DisabledRageParent != null)
		{
			DisabledRageParent.SetActive(false);
		}
		else
		{
			GARLETORDebug.LogError("<!> Object Reference is NULL! DisabledRageParent does not exist but is trying to be used.");
		}
		
		if (DisabledHealthPackParent != null)
		{
			DisabledHealthPackParent.SetActive(false);
		}
		else
		{
			GARLETORDebug.LogError("<!> Object Reference is NULL! DisabledHealthPackParent does not exist but is trying to be used.");
		}
		
		if (LevelManager.Exists)
		{
			// Caches the main player's combat data once; Update passes it to every boost count
			// query.
			mainPlayerCD = LevelManager.Instance.MainPlayer.combatData;
			if (mainPlayerCD != null)
			{
				 inputHandler = mainPlayerCD.gameObject.GetComponent<GameplayInputHandler>();
			}
		}
		else
		{
			GARLETORDebug.LogError("<!> Singleton does not exist! LevelManager does not exist but is trying to be used.");
		}

		// Set only after every step above has run, including when some of them only logged errors.
		initaialized = true;

		return TransitionManager.AsyncLoadOp.NoOpAndForget;
	}
}

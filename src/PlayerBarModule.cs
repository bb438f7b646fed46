/*
 * A top bar that shows the player's three currency balances, the active character's sprite, and
 * the store, back and settings buttons. Values come from the online client, either in Start or
 * when a RefreshPlayerBarEventArgs arrives on the event bus. Campaign focus events swap the back
 * and settings buttons. Store and back clicks are sent as event bus messages, while options pushes
 * a popup directly. The bus listeners are added in Awake and removed in OnDestroy.
 */
using carnage.client;
using Rules;
using UnityEngine;

public class PlayerBarModule : MonoBehaviour
{
	public bool AutomaticUpdateStats;

	[SerializeField]
	private StaminaBarModule staminaBar;

	[SerializeField]
	private UIButton m_storeButton;

	[SerializeField]
	private UIButton m_backButton;

	[SerializeField]
	private UIButton m_settingsButton;

	[SerializeField]
	private UISprite m_currentCharacterSprite;

	[SerializeField]
	private UILabel m_softCurrencyValueLabel;

	[SerializeField]
	private UILabel m_premiumCurrencyValueLabel;

	[SerializeField]
	private UILabel m_pvpCurrencyValueLabel;

	private UICounterDisplay m_softCurrencyCounter;

	private UICounterDisplay m_premiumCurrencyCounter;

	private UICounterDisplay m_pvpCurrencyCounter;

	private void Awake()
	{
		// Each currency label must carry a UICounterDisplay, which animates the shown value toward
		// the new one.
		m_softCurrencyCounter = m_softCurrencyValueLabel.GetComponent<UICounterDisplay>();
		m_premiumCurrencyCounter = m_premiumCurrencyValueLabel.GetComponent<UICounterDisplay>();
		m_pvpCurrencyCounter = m_pvpCurrencyValueLabel.GetComponent<UICounterDisplay>();
		// Registered in Awake, so refresh requests sent before Start still reach this bar.
		Singleton<EventBus>.Instance.AddListener<RefreshPlayerBarEventArgs>(HandlePlayerBarRefreshRequested);
		Singleton<EventBus>.Instance.AddListener<OnCampaignMapFocusChanged>(HandleCampaignFocusChanged);
	}

	private void OnDestroy()
	{
		// Must mirror Awake, or the bus would keep calling the handlers of a destroyed bar.
		Singleton<EventBus>.Instance.RemoveListener<RefreshPlayerBarEventArgs>(HandlePlayerBarRefreshRequested);
		Singleton<EventBus>.Instance.RemoveListener<OnCampaignMapFocusChanged>(HandleCampaignFocusChanged);
	}

	private void Start()
	{
		// The first fill writes the labels directly instead of counting up.
		RefreshPlayerStats(false);
		// Outside the campaign screen, the back button replaces the settings button. The scene
		// name is read from the game manager for each check.
		if (Singleton<GameManager>.Instance.GetNextSceneName() != "campaign_screen")
		{
			m_backButton.gameObject.SetActive(true);
			m_settingsButton.gameObject.SetActive(false);
		}
		// The prototype level hides all three buttons. The purchase screen hides only the store
		// button.
		if (Singleton<GameManager>.Instance.GetNextSceneName() == "1. prototype_level")
		{
			m_storeButton.gameObject.SetActive(false);
			m_backButton.gameObject.SetActive(false);
			m_settingsButton.gameObject.SetActive(false);
		}
		else if (Singleton<GameManager>.Instance.GetNextSceneName() == "purchase_screen")
		{
			m_storeButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reads each balance from the online client and passes it to its own label setter. The refresh
	/// event handler also routes here.
	/// </summary>
	public void RefreshPlayerStats(bool animate)
	{
		CarnageClient client = CarnageOnlineManager.Instance.Client;
		SetPvPCurrencyCount(client.GetCurrencyCount(GameConst.Currency.Social), animate);
		SetPremiumCount(client.GetCurrencyCount(GameConst.Currency.Hard), animate);
		SetCurrencyCount(client.GetCurrencyCount(GameConst.Currency.Soft), animate);
		RefreshCurrentCharacter();
	}

	private void HandlePlayerBarRefreshRequested(object sender, RefreshPlayerBarEventArgs args)
	{
		RefreshPlayerStats(args.AnimateChange);
	}

	private void RefreshCurrentCharacter()
	{
		// The sprite name is built from the active character name: a character named Ullr gives
		// currency_bar_Ullr.
		string spriteName = "currency_bar_" + CarnageOnlineManager.Instance.Client.ActiveCharacterName;
		m_currentCharacterSprite.spriteName = spriteName;
	}

	private void SetCurrencyCount(long currencyCount, bool animate)
	{
		// Animation runs only when it is requested and the bar is active in the hierarchy.
		// Otherwise the formatted value is written at once.
		if (animate && base.gameObject.activeInHierarchy)
		{
			long result = 0L;
			// The starting value is parsed back from the label. For example, a label showing 1500
			// with a new value of 2000 counts from 1500 to 2000. If the text is not a plain
			// integer, the parse fails and the new value is written without animation.
			if (long.TryParse(m_softCurrencyValueLabel.text, out result))
			{
				m_softCurrencyCounter.Display(result, currencyCount);
			}
			else
			{
				m_softCurrencyValueLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(currencyCount);
			}
		}
		else
		{
			m_softCurrencyValueLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(currencyCount);
		}
	}

	private void SetPvPCurrencyCount(long pvpCurrency, bool animate)
	{
		// Follows the same path as SetCurrencyCount, for the social (PvP) label.
		if (animate && base.gameObject.activeInHierarchy)
		{
			long result = 0L;
			if (long.TryParse(m_pvpCurrencyValueLabel.text, out result))
			{
				m_pvpCurrencyCounter.Display(result, pvpCurrency);
			}
			else
			{
				m_pvpCurrencyValueLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(pvpCurrency);
			}
		}
		else
		{
			m_pvpCurrencyValueLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(pvpCurrency);
		}
	}

	private void SetPremiumCount(long premiumCount, bool animate)
	{
		// Follows the same path as SetCurrencyCount, for the hard (premium) label.
		if (animate && base.gameObject.activeInHierarchy)
		{
			long result = 0L;
			if (long.TryParse(m_premiumCurrencyValueLabel.text, out result))
			{
				m_premiumCurrencyCounter.Display(result, premiumCount);
			}
			else
			{
				m_premiumCurrencyValueLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(premiumCount);
			}
		}
		else
		{
			m_premiumCurrencyValueLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(premiumCount);
		}
	}

	public void StoreButtonClicked()
	{
		Singleton<EventBus>.Instance.Send(new OnPlayerBarStoreButtonClicked());
	}

	public void BackButtonClicked()
	{
		Singleton<EventBus>.Instance.Send(new OnPlayerBarBackButtonClicked());
	}

	public void OptionsButtonClicked()
	{
		// Opens options only from the campaign screen, and not while it is transitioning, so
		// clicks during a screen change push nothing.
		if (ScreenManager.Instance.GetTopScreen() is CampaignScreenContext && !ScreenManager.Instance.GetTopScreen().IsTransitioning)
		{
			ScreenManager.Instance.PushScreen<OptionsPopup>(null);
		}
	}

	/// <summary>
	/// With the focus on the HUD, settings shows; when focused on the map, back shows.
	/// </summary>
	private void HandleCampaignFocusChanged(object sender, OnCampaignMapFocusChanged args)
	{
		if (args.NewCampaignFocus == CampaignScreenContext.CampaignComponentFocus.CampaignFocusOnHUD)
		{
			m_backButton.gameObject.SetActive(false);
			m_settingsButton.gameObject.SetActive(true);
		}
		else if (args.NewCampaignFocus == CampaignScreenContext.CampaignComponentFocus.CampaignFocusOnMap)
		{
			m_backButton.gameObject.SetActive(true);
			m_settingsButton.gameObject.SetActive(false);
		}
	}
}

/*
 * Keeps the gameplay HUD's score, soft currency, treasure count and character icon up to date.
 * Each frame, Update compares the main player's stat tracker and the online client's XP with
 * cached values. On any change it spawns a text kicker with the difference and updates the label.
 * Treasure pickups arrive as EventBus events, subscribed only while the bar is enabled.
 */
using UnityEngine;

using Rules;

public class TopHudBar : MonoBehaviour
{
	[SerializeField] UILabel m_softCurrencyValueLabel	= null;
    [SerializeField] UILabel treasureLabel              = null;

    [SerializeField] UISprite m_currentCharacterSprite	= null;

	[SerializeField] UILabel m_levelScoreValueLabel		= null;
	
	[SerializeField] Transform m_scoreKickerPosition	= null;
	[SerializeField] Transform m_currencyKickerPosition	= null;
    [SerializeField] Transform treasureKickerPosition 	= null;
	[SerializeField] Transform m_xpKickerPosition		= null;

    [SerializeField] GameObject treasureCounter = null;
	
	private int m_currentScoreValue    = 0;
	private int m_currentCurrencyValue = 0;
	private int m_currentXPValue       = 0;
    private int currentTreasurePickups = 0;
    bool init = false;

	private GameplayStatTracker mpGST;
	
	/// <summary>
	/// Cached after the first successful lookup; returns null while there is no LevelManager or
	/// main player.
	/// </summary>
	public GameplayStatTracker MainPlayerGST
	{
		get
		{
			if ((mpGST == null) && Singleton<LevelManager>.Exists && (Singleton<LevelManager>.Instance.MainPlayer != null))
			{
				mpGST = Singleton<LevelManager>.Instance.MainPlayer.go.GetComponent<GameplayStatTracker>();
			}
			
			return mpGST;
		}
	}
	
	void OnEnable()
	{
		RefreshCurrentCharacter();

        string zeroCount = 0.ToString();
        if (treasureCounter != null)
        {
            // Added on every enable and removed in OnDisable, so the two must stay paired to avoid
            // counting a pickup twice.
            Singleton<EventBus>.Instance.AddListener<OnTreasureCollected>( HudTreasureCollected );
            // init limits the label resets and the XP seed to the first enable; later enables keep
            // the counts from before.
            if (!init)
            {
                treasureCounter.SetActive(false);
                treasureLabel.text = zeroCount;
            }
        }

        if (!init)
        {
            m_levelScoreValueLabel.text = zeroCount;
            m_softCurrencyValueLabel.text = zeroCount;
            m_currentXPValue = (int)CarnageOnlineManager.Instance.Client.ActiveCharacterExp;
            init = true;
        }
	}
	
	void OnDisable()
	{
        if (treasureCounter != null)
            Singleton<EventBus>.Instance.RemoveListener<OnTreasureCollected>( HudTreasureCollected );
    }

    void HudTreasureCollected(object sender, System.EventArgs e)
    {
        treasureCounter.SetActive(true);

        // Each event counts as one pickup and kicks "+1"; the counter appears on the first one.
        ++currentTreasurePickups;
        string val = currentTreasurePickups.ToString();

        TextKickerGroup.Instance.AddKicker(treasureKickerPosition.position, 1.0f, "+" + 1.ToString(), Color.white, null);

        treasureLabel.text = val;

        Singleton<OnboardingManager>.Instance.EliteEnemyTreasureObtained();
    }

	void Update()
	{
		int score = (int)MainPlayerGST.TotalScore;
		int soft = (int)MainPlayerGST.LevelGainedCurrency;
		int xp = (int)CarnageOnlineManager.Instance.Client.ActiveCharacterExp;
		
		// A rise from 100 to 150 kicks 50 in green, and a drop paints the kicker red. Caching the
		// new score stops the same change from being kicked again next frame.
		if (score != m_currentScoreValue)
		{
			Color color = Color.green;
			if (score < m_currentScoreValue)
			{
				color = Color.red;
			}
			
			TextKickerGroup.Instance.AddKicker(m_scoreKickerPosition.position, 1.0f, "+" + RulesManager.Instance().callbacks.GetDisplayNumber((score - m_currentScoreValue)), color, null);
			
			m_levelScoreValueLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(score);
			
			m_currentScoreValue = score;
		}
		
		if (soft != m_currentCurrencyValue)
		{
			TextKickerGroup.Instance.AddKicker(m_currencyKickerPosition.position, 1.0f, "+" + RulesManager.Instance().callbacks.GetDisplayNumber(soft - m_currentCurrencyValue), Color.white, null);
			
            m_softCurrencyValueLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(soft);
            m_currentCurrencyValue = soft;
		}
		
		// m_currentXPValue is seeded on the first enable, so only XP gained since then is kicked.
		int currentXPPickedUp = xp - m_currentXPValue;
		if (xp != m_currentXPValue)
		{
			TextKickerGroup.Instance.AddKicker(m_xpKickerPosition.position, 1.0f, "+" + RulesManager.Instance().callbacks.GetDisplayNumber(xp - m_currentXPValue) + "xp", Color.white, null);
			
            m_currentXPValue = xp;
		}
	}
	
	void RefreshCurrentCharacter()
	{
		// Sprite names are built from the active character name, so each character needs a
		// matching sprite.
		var spriteName = "currency_bar_" + CarnageOnlineManager.Instance.Client.ActiveCharacterName;

		m_currentCharacterSprite.spriteName = spriteName;
	}

	public void PauseButtonClicked()
	{
		GameplayScreenContext.Instance.PauseGame( null, null );
	}
}

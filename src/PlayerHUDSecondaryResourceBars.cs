using UnityEngine;
using carnage.common.services.carnmatch;
using TalviNia;

/// <summary>
/// Shows the main player's secondary resource on the hud.
/// </summary>
public class PlayerHUDSecondaryResourceBars : MonoBehaviour
{

    /// <summary>
    /// Secondary resource bar.
    /// </summary>
    public UISprite SecondaryResourceSprite;
            
    /// <summary>
    /// The game object.
    /// </summary>
    public GameObject SecondaryCostDisplay;
    
    /// <summary>
    /// Shows the premium cost per use; its text is set once in Start from the tuning cost times the
    /// player's level.
    /// </summary>
    public UILabel SecondaryCostLabel;

    private CombatData m_cd;

#region state

    /// <summary>
    /// Starts at -1 so the first comparison always differs and the fill is written on the first
    /// call.
    /// </summary>
    private int m_lastSecondaryResourceRemaining=-1; // last known secondaryResourceRemaining

    /// <summary>
    /// At or below this amount of secondary resource the cost display is shown.
    /// </summary>
    private int m_secondaryResourceUseMin = 20;         // read in from tuning data

    /// <summary>
    /// Whether the cost label has been set from the main player's level.
    /// </summary>
    private bool m_costLabelSet;

#endregion

    /// <summary>
    /// Gets our player combat data.
    /// </summary>
    private CombatData m_PlayerCombatData
    {
        get
        {
            // Cached once found; stays null until LevelManager and its main player exist, so
            // callers before that see null.
            if (m_cd == null && LevelManager.Instance != null && LevelManager.Instance.MainPlayer != null)
            {
                m_cd = LevelManager.Instance.MainPlayer.combatData;
            }
            return m_cd;
        }
    }

    void Start()
    {
        DisplayResourcesRemaining();
       
        Rules.GameTuningData gameTuningData = Rules.GameTuningData.Get();
        
        m_secondaryResourceUseMin = gameTuningData.secondaryResourceUseMin;
        
    }

    void Update()
    {
        DisplayResourcesRemaining();
    }

    /// <summary>
    /// Displays the resources remaining.
    /// </summary>
    private void DisplayResourcesRemaining()
    {
        if (m_PlayerCombatData == null)
        {
            return;
        }

        // Set once, when the player is first found. Example: a tuning cost of 5 at player level 3
        // shows "15".
        if (!m_costLabelSet)
        {
            SecondaryCostLabel.text = (Rules.GameTuningData.Get().gameplayData.secondaryResourceCost * m_PlayerCombatData.m_level).ToString();
            m_costLabelSet = true;
        }

        // Only rewrites fillAmount when the amount changed, avoiding a widget update every frame.
        if (m_PlayerCombatData.secondaryResourceRemaining != m_lastSecondaryResourceRemaining)
        {
                // Float division gives a 0..1 fill; a max of zero would yield infinity or NaN.
                SecondaryResourceSprite.fillAmount = (float)m_PlayerCombatData.secondaryResourceRemaining / (float)m_PlayerCombatData.secondaryResourceMax;
        }

        m_lastSecondaryResourceRemaining = m_PlayerCombatData.secondaryResourceRemaining;

        // Example: with the minimum at 20, a remaining value of 20 or less shows the cost display,
        // 21 hides it.
        if (m_lastSecondaryResourceRemaining <= m_secondaryResourceUseMin)
        {
            // Checks activeSelf first so SetActive is only called on a real state change.
            if (!SecondaryCostDisplay.activeSelf)
            {
                SecondaryCostDisplay.SetActive(true);
            }
        }
        else
        {
            if (SecondaryCostDisplay.activeSelf)
            {
                SecondaryCostDisplay.SetActive(false);
            }
        }
    }
}

/*
 * Shows the main player's secondary attack charge, rounded to a whole number, in the UILabel on
 * this object. It refreshes every frame once the player's combat data can be found.
 */
using UnityEngine;

public class PlayerSecondaryAttackCharge : MonoBehaviour
{

    private UILabel m_ChargeIndicator;

    private CombatData m_cd;

    /// <summary>
    /// Looks up the combat data from LevelManager's main player and caches it. It keeps trying each
    /// frame until a player exists.
    /// </summary>
    private CombatData m_PlayerCombatData
    {
        get
        {
            if (m_cd == null && LevelManager.Instance != null && LevelManager.Instance.MainPlayer != null)
            {
                m_cd = LevelManager.Instance.MainPlayer.combatData;
            }
            return m_cd;
        }
    }
    // Use this for initialization
    void Awake ()
    {
        m_ChargeIndicator = gameObject.GetComponent<UILabel>();
        if (m_ChargeIndicator != null)
        {
            m_ChargeIndicator.text = "0";
        }
    }
	
    void Start ()
    {
	
    }

    // Update is called once per frame
    void Update ()
    {
        if (m_ChargeIndicator != null && m_PlayerCombatData != null)
        {
            // Mathf.RoundToInt rounds halves to even, so a charge of 2.5 shows "2" and 3.5 shows
            // "4".
            int secondaryAttackCharge = Mathf.RoundToInt(m_PlayerCombatData.secondaryAttackCharge);
            m_ChargeIndicator.text = secondaryAttackCharge.ToString();
        }

    }
}

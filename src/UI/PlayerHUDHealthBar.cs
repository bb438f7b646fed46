using UnityEngine;

namespace UI
{
    /// <summary>
    /// A HUD bar that shows the health of the player whose combat data it is given.
    /// </summary>
    public class PlayerHUDHealthBar : MonoBehaviour
    {
        public UISlider m_healthSlider;

        private CombatData m_combatData;

        public void SetPlayerCombatData(CombatData combatData)
        {
            m_combatData = combatData;
        }

        void Update()
        {
            if (m_combatData != null)
            {
                m_healthSlider.sliderValue = m_combatData.CurrentHealthPercent * 0.01f;
            }
        }
    }
}

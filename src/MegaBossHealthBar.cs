using UnityEngine;

/// <summary>
/// Boss health bar that follows the CombatData of the target passed to SetBossHealthBarTarget. With
/// no target its children are hidden; once set, Update writes the health percent into the slider
/// each frame, so 75 becomes 0.75, and on the target's death it drops the target and hides the
/// children.
/// </summary>
public class MegaBossHealthBar : MonoBehaviour
{
    public UISlider m_HealthBarSlider;

    [HideInInspector]
    public CombatData TargetCombatData;

    void Start()
    {
        if (m_HealthBarSlider == null)
        {
            m_HealthBarSlider = this.GetComponent<UISlider>();
        }

        if (TargetCombatData == null)
        {
            enableChildren(false);
        }

    }

    public void SetBossHealthBarTarget(GameObject target)
    {
        enableChildren(true);

        TargetCombatData = ComponentAccessor.GetAccessor(target).combatData;
        m_HealthBarSlider.value = 1f;

        this.gameObject.SetActive(true);
    }

    void Update()
    {
        if(TargetCombatData != null)
        {
            //Update Slider
            m_HealthBarSlider.value = TargetCombatData.CurrentHealthPercent * (0.01f);

            // Only the children are hidden and this object stays active, so a later
            // SetBossHealthBarTarget can reuse it.
            if(TargetCombatData.IsAlive == false && this.gameObject.activeSelf == true)
            {
                TargetCombatData = null;
                enableChildren(false);
            }
        }
    }

    void enableChildren(bool enable)
    {
        for( int index = 0; index < this.transform.childCount; index++)
        {
            this.transform.GetChild(index).gameObject.SetActive(enable);
        }
    }
}

/*
 * In Start, after every Awake has built the list, registers this object's UIButton with the
 * nearest UIGamepadCycleButtons parent, and unregisters it on destroy.
 */
using UnityEngine;

public class UIGamepadCycledButton : MonoBehaviour
{
  private UIButton m_button;
  private UIGamepadCycleButtons m_cycleButtons;
  
  void Awake()
  {
    m_button = GetComponent<UIButton>();
  }
  
  void Start()
  {
    m_cycleButtons = GetComponentInParent<UIGamepadCycleButtons>();
    m_cycleButtons.AddCycledButton(m_button);
  }
  
  void OnDestroy()
  {
    if (m_cycleButtons != null)
    {
      m_cycleButtons.RemoveCycledButton(m_button);
    }
  }
}

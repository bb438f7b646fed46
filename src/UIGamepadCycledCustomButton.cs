using System;
using TalviNia;
using Random = System.Random;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Tool to use with UIGamepadCycleButtons to add custom buttons, external to the children
/// </summary>
public class UIGamepadCycledCustomButton : MonoBehaviour
{
	public UIButton m_buttonToRegister;
	
	private UIGamepadCycleButtons m_cycleButtons;

	void OnEnable()
	{
		// Throws if no UIGamepadCycleButtons is found in a parent.
		m_cycleButtons = this.GetComponentInParent<UIGamepadCycleButtons>();
		m_cycleButtons.AddCycledButton(m_buttonToRegister);
	}

	/// <summary>
	/// Removal happens only on destroy, so disabling and enabling again adds the button once more.
	/// </summary>
	void OnDestroy()
    {
        if (m_cycleButtons != null)
        {
		    m_cycleButtons.RemoveCycledButton(m_buttonToRegister);
        }
	}
}

/*
 * A screen whose label shows an error description set by the caller.
 */
using UnityEngine;
using TalviNia;

public class MarketingProblemPopup : UIScreen
{
	public UILabel m_errorDescription = null;

	public void SetErrorDescription(string description)
	{
		m_errorDescription.text = description;
	}

}

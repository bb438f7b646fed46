/*
 * Shows one results banner from a configured set and sets its header and body text.
 * SetBannerContext activates each entry whose context matches, deactivates the rest, and keeps the
 * matching banner's ModuleContext. The text setters look up the HEADER and TEXT labels in that
 * module, so SetBannerContext must be called before them.
 */
using System;
using UnityEngine;

public class ResultsBannerModule : ModuleContext
{
	public enum BannerContext
	{
		Lose,
		LoseTime,
		WinBronze,
		WinSilver,
		WinGold,
		WinTime,
		PerfectUllr,
		Ghost
	}

	[Serializable]
	public class ResultsBannerContext
	{
		public BannerContext context;

		public GameObject bannerObject;
	}

	private ModuleContext m_bannerModule;

	/// <summary>
	/// Empty by default; the entries are assigned in the inspector.
	/// </summary>
	public ResultsBannerContext[] m_resultsBannerContexts = new ResultsBannerContext[0];

	public void SetBannerContext(BannerContext context)
	{
		for (int i = 0; i < m_resultsBannerContexts.Length; i++)
		{
			ResultsBannerContext resultsBannerContext = m_resultsBannerContexts[i];
			if (resultsBannerContext.context == context)
			{
				resultsBannerContext.bannerObject.SetActive(true);
				// If several entries share a context, all of them are shown and the last one's
				// module receives the text.
				m_bannerModule = resultsBannerContext.bannerObject.GetComponent<ModuleContext>();
			}
			else
			{
				resultsBannerContext.bannerObject.SetActive(false);
			}
		}
	}

	public void SetBannerHeader(string text)
	{
		UILabel element = m_bannerModule.GetElement<UILabel>("HEADER");
		element.text = text;
	}

	public void SetBannerText(string text)
	{
		UILabel element = m_bannerModule.GetElement<UILabel>("TEXT");
		element.text = text;
	}
}

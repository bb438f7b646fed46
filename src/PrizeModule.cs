/*
 * Shows a prize as an icon and a value label, both found by name through the module context. The
 * icon is chosen by type, given either as an enum or as a string. The chosen texture's name
 * becomes the sprite name on the ICON sliced sprite, so the atlas needs sprites with the same
 * names as those textures.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrizeModule : ModuleContext
{
	public enum IconType
	{
		Ticket,
		Currency,
		Premium
	}

	public Texture m_ticketIcon;

	public Texture m_currencyIcon;

	public Texture m_premiumCurrencyIcon;

	private readonly Dictionary<string, IconType> m_stringToSprite = new Dictionary<string, IconType>();

	public PrizeModule()
	{
		m_stringToSprite.Add("Ticket", IconType.Ticket);
		m_stringToSprite.Add("Currency", IconType.Currency);
		m_stringToSprite.Add("Premium", IconType.Premium);
		// Both Premium and PremiumCurrency map to the premium icon.
		m_stringToSprite.Add("PremiumCurrency", IconType.Premium);
	}

	public void ChangeSprite(string iconType)
	{
		// The string must be one of the four keys above. Otherwise the dictionary indexer throws
		// KeyNotFoundException.
		ChangeSprite(m_stringToSprite[iconType]);
	}

	public void ChangeSprite(IconType type)
	{
		// Stays empty only for a value outside the three enum members.
		string spriteName = string.Empty;
		switch (type)
		{
		case IconType.Ticket:
			spriteName = UnityObjectNameCache.GetName(m_ticketIcon);
			break;
		case IconType.Currency:
			spriteName = UnityObjectNameCache.GetName(m_currencyIcon);
			break;
		case IconType.Premium:
			spriteName = UnityObjectNameCache.GetName(m_premiumCurrencyIcon);
			break;
		}
		GetSlicedSprite("ICON").spriteName = spriteName;
	}

	public void SetValue(string value)
	{
		GetLabel("VALUE").text = value;
	}

	public void SetValue(int value)
	{
		GetLabel("VALUE").text = value.ToString();
	}
}

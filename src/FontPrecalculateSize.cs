/*
 * Asks each listed dynamic font to render every distinct character of the configured alphabets at
 * the font's own size and style. This runs on Start when RebuildOnStart is set, or whenever
 * PrecalculateFontSizes is called.
 */
using System.Collections.Generic;
using common.x;
using UnityEngine;

public class FontPrecalculateSize : MonoBehaviour
{
	public List<UIFont> m_fontList = new List<UIFont>();

	public string[] Alphabets;

	public bool RebuildOnStart;

	private string m_distinctCharacters;

	private void Start()
	{
		if (RebuildOnStart)
		{
			PrecalculateFontSizes();
		}
	}

	/// <summary>
	/// Keeps first-seen order, so alphabets "abc" and "cab" give "abc". Alphabets and its entries
	/// must be non-null.
	/// </summary>
	private void BuildDistinctCharacters()
	{
		XHashSet<char> xHashSet = new XHashSet<char>();
		m_distinctCharacters = string.Empty;
		string[] alphabets = Alphabets;
		foreach (string text in alphabets)
		{
			char[] array = text.ToCharArray();
			foreach (char c in array)
			{
				if (!xHashSet.Contains(c))
				{
					xHashSet.Add(c);
					m_distinctCharacters += c;
				}
			}
		}
	}

	public void PrecalculateFontSizes()
	{
		BuildDistinctCharacters();
		foreach (UIFont m_font in m_fontList)
		{
			// Null entries and fonts without a dynamic font are skipped.
			if (!(m_font == null))
			{
				Font dynamicFont = m_font.dynamicFont;
				if (dynamicFont != null)
				{
					dynamicFont.RequestCharactersInTexture(m_distinctCharacters, m_font.size, m_font.dynamicFontStyle);
				}
			}
		}
	}
}

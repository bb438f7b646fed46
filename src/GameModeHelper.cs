/*
 * Shows one gameplay modifier in the UI by joining its rule descriptions into a label and using
 * its icon path as a sprite name.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameModeHelper : MonoBehaviour
{
	public UISprite icon;

	public UILabel description;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetGameplayModifier(Rules.ChallengeGameplay mod)
	{
		if (this.description != null)
		{
			List<string> rulesLocDescriptions = mod.GetRulesLocDescriptions(Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go, Singleton<GameModeManager>.Instance.GetMissionLevel());
			string text = string.Empty;
			int i = 0;
			int count = rulesLocDescriptions.Count;
			while (i < count)
			{
				text += rulesLocDescriptions[i];
				// Newlines go only between entries, so A, B, C become "A\nB\nC"; an empty list
				// leaves the label blank.
				if (i != rulesLocDescriptions.Count - 1)
				{
					text += "\n";
				}
				i++;
			}
			this.description.text = text;
		}
		if (this.icon != null)
		{
			this.icon.spriteName = mod.icon.path;
		}
	}
}

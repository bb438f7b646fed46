/*
 * A popup that lists the character's attributes before and after a level gain. The static Display
 * compares the given level with the level stored before the mission, and pushes and fills the
 * popup only when there is a gain. Either way, it stores the given level as the new reference.
 * OnClick runs the stored action once and pops the popup.
 */
using System;
using carnage.client;
using Rules;
using UnityEngine;
using Utilities;

public class LevelUpPopup : UIScreen
{
	[SerializeField]
	private UIGrid previousLevelGrid = null;
	[SerializeField]
	private UILabel previousLevelLabel = null;
	[SerializeField]
	private UIGrid currentLevelGrid = null;
	[SerializeField]
	private UILabel currentLevelLabel = null;
	[SerializeField]
	private GameObject itemAttributePrefab = null;

	private Action onClickAction = null;
		
	//=============================================================================
	public void OnClick()
	{
		if (onClickAction != null)
		{
			onClickAction();
			// Cleared after one run so a second click does not repeat the action.
			onClickAction = null;
		}

		// Close this.
		ScreenManager.Instance.PopScreen<LevelUpPopup>();
	}

	//=============================================================================
	public static bool Display(int level, Action clickAction = null)
	{
		int previousLevel = Singleton<GameManager>.Instance.SessionData.characterLevelPreMission;

		// A stored level of 0 or less never counts as a gain; for example, stored 4 with level 5
		// shows the popup, while stored 5 with level 5 does not.
		bool isNewLevel = previousLevel > 0 && previousLevel < level;
		if (isNewLevel)
		{
			LevelUpPopup levelUpPopup = ScreenManager.Instance.PushScreen<LevelUpPopup>();
			levelUpPopup.onClickAction = clickAction;

			// Create the Previous Level header string
			string levelWildcard = TalviNia.LocManager.Instance.GetLocString("levelWildcard");

			// Every $ in the localized level string is replaced with the level number.
			levelUpPopup.previousLevelLabel.text = levelWildcard.Replace("$", previousLevel.ToString());
			levelUpPopup.currentLevelLabel.text = levelWildcard.Replace("$", level.ToString());

			// Create the previous level attribute list
			CarnageClient client = CarnageOnlineManager.Instance.Client;
			GameObject localPlayer = GameLogicHelpers.GetPlayerGameObject();
			
			Rules.Object characterType = RulesManager.Instance().GetByID<Rules.Object>(client.ActiveCharacter.characterType);

			// Each list is built by the character type's rules for the given level and the player
			// object, then added to its grid using the attribute prefab.
			System.Collections.Generic.List<string> previousLevelLocDescriptions = characterType.GetRulesLocDescriptions(localPlayer, previousLevel, new System.Collections.Generic.List<string>());
			GUIHelper.AddAffixAttributesToGrid(levelUpPopup.previousLevelGrid, previousLevelLocDescriptions, levelUpPopup.itemAttributePrefab);

			// Create the current level attribute list
			System.Collections.Generic.List<string> currentLevelLocDescriptions = characterType.GetRulesLocDescriptions(localPlayer, level, new System.Collections.Generic.List<string>());
			GUIHelper.AddAffixAttributesToGrid(levelUpPopup.currentLevelGrid, currentLevelLocDescriptions, levelUpPopup.itemAttributePrefab);

			SFXTrigger soundEvent = RulesManager.Instance().GetByName<SFXTrigger>("levelUp");
			if (soundEvent != null)
			{
				Singleton<Audio.AudioManager>.Instance.QueueSFX(soundEvent, null, null, soundEvent.sfxAlterList);
			}
		}

		// Written on every call, so a second call with the same level returns false.
		Singleton<GameManager>.Instance.SessionData.characterLevelPreMission = level;
		return isNewLevel;
	}
}

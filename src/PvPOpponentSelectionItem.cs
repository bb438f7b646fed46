/*
 * Shows one opponent row in the PvP opponent list and starts a match against that opponent. Init
 * copies the opponent's data into the labels and keeps the data object. FightOpponentClicked
 * stores the opponent on PvPManager and sets the game mode from the "Node_Battle_1" node. It then
 * registers an "opponent" player built from the opponent's wargear, asks the server to open a
 * match for that node's map, and starts the session.
 */
using UnityEngine;
using carnage.common.services.pvp;

public class PvPOpponentSelectionItem : MonoBehaviour
{
	//inspector
	public UITexture			marineTexture;
	public UILabel				playerName;
	public UILabel				victoryPoints;
	public UILabel				characterLevel;
	public UILabel				characterPower;
	public UILabel				pvpWin;
	public UILabel				pvpLoss;
	public UILabel				bloodOreReward;
	public UILabel				victoryPointReward;
	public UILabel				gradeAndCharacterName;
	public pvpOpponentDTO		opponentDTO;
	public AvatarModule			avatar;
	public UISprite				characterIcon;

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void Init(pvpOpponentDTO opponentInfo)
	{
		opponentDTO = opponentInfo;
		playerName.text = opponentInfo.playerName;
		victoryPoints.text = opponentInfo.victoryPoint.ToString();
		characterLevel.text = "Lv. " + opponentInfo.characterLevel;
		characterPower.text = "Pwr. " + opponentInfo.characterPower;
		pvpWin.text = "WIN: " + opponentInfo.win;
		bloodOreReward.text = "+" + opponentInfo.bloodOreReward;
		victoryPointReward.text = "+" + opponentInfo.victoryPointsReward;
		gradeAndCharacterName.text = opponentInfo.characterName.ToUpper();
		// The icon sprite name is the prefix plus the raw character name, so each character needs
		// a matching sprite.
		characterIcon.spriteName = "ui_shared_chapter_" + opponentInfo.characterName;

		string userIdString = opponentInfo.userid.ToString();
		// The friend lookup uses the user id as a string. For a non-friend, the avatar is left as
		// it was.
		if (Singleton<FriendsList>.Instance.Friends.ContainsKey(userIdString))
		{
			avatar.SetUser(Singleton<FriendsList>.Instance.Friends[userIdString]);
		}
	}

	public void FightOpponentClicked()
	{
		// Set current opponent
		Singleton<PvPManager>.Instance.currentOpponent = opponentDTO;

		//start pvp match
		Rules.Node node = Rules.RulesManager.Instance().GetByName<Rules.Node>("Node_Battle_1");

		Singleton<GameModeManager>.Instance.SetCurrentModeByNode(node);

        {
			var wargear = new System.Collections.Generic.List<WargearManager.WargearData>();
			System.Collections.Generic.Dictionary<string, string> theirGearDictionary = Singleton<PvPManager>.Instance.currentOpponent.wargear;

			foreach (var pair in theirGearDictionary)
			{
				// Only the wargear values are used, and each becomes an item at the opponent's
				// character level for both level arguments, with no augmentors.
				wargear.Add(new WargearManager.WargearData(pair.Value, opponentDTO.characterLevel, opponentDTO.characterLevel, new Rules.AugmentorInstance[0]));
			}
            
			Singleton<GameModeManager>.Instance.RegisterAdditionalPlayer("opponent", new GameModeManager.PlayerSetting(Singleton<PvPManager>.Instance.currentOpponent.characterName, Singleton<PvPManager>.Instance.currentOpponent.characterLevel, wargear));
        }
        
		// StartMatch only sends the request, so the match id is set when the reply arrives, while
		// the session starts right away.
		Singleton<PvPManager>.Instance.StartMatch(Utilities.LevelHelper.GetMapNameFromNodeDefinition(node));
		Singleton<GameModeManager>.Instance.StartGameSession(node);
	}
}

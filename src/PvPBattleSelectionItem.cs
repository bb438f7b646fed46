/*
 * One selectable PvP battle type button. Its GameObject name is both the rules key for its
 * PvPBattleType and the switch that picks the opponent list. Clicking or selecting broadcasts
 * OnPvPBattleSelect, and every enabled item highlights itself only when the event's id is its own.
 */
using carnage.common.services.pvp;
using TalviNia;
using Rules;
using UnityEngine;

public class PvPBattleSelectionItem : MonoBehaviour 
{
	public UILabel battleTypeLabel;

	public UISprite battleTypeIcon;

	public UILabel buttonLabel;

	public UILabel costLabel;

	public GameObject selectedState;

	private int cost;

	private string contextualText;

	private int battleTypeID;


	void OnEnable()
	{
		Singleton<EventBus>.Instance.AddListener<OnPvPBattleSelect>(SetSelectionState);
	}
	
	void OnDisable()
	{
		Singleton<EventBus>.Instance.RemoveListener<OnPvPBattleSelect>(SetSelectionState);
	}

	void Start () 
	{
		// Runs in Start, so the object's name must already match a PvPBattleType entry.
		Initialize(RulesManager.Instance().GetByName<PvPBattleType>(UnityObjectNameCache.GetName(this.gameObject)));
		this.selectedState.SetActive(false);
	}
	
	void Update () 
	{
	}

	public void Initialize(PvPBattleType battleTypeDef)
	{
		battleTypeID = battleTypeDef.id;
		battleTypeIcon.spriteName = battleTypeDef.icon.path;
		battleTypeLabel.text = LocManager.Instance.GetLocString(battleTypeDef.locTitle.id);
		buttonLabel.text = LocManager.Instance.GetLocString(battleTypeDef.locButtonDesc.id);
		// A cost of 50 shows as " : 50".
		costLabel.text = " : " + battleTypeDef.cost;
		cost = battleTypeDef.cost;
		contextualText = LocManager.Instance.GetLocString(battleTypeDef.locContextualText.id);
	}

	public int GetCost()
	{
		return cost;
	}

	public void SetSelectionState(object sender, OnPvPBattleSelect args)
	{
		// The same event clears the highlight on every other item.
		selectedState.SetActive((args.id == battleTypeID));
	}

	public void BattleButtonClicked()
	{
		Singleton<PvPManager>.Instance.currentBattleTypeID = battleTypeID;
		Singleton<EventBus>.Instance.Send<OnPvPBattleSelect>(new OnPvPBattleSelect(){id = battleTypeID, text = contextualText});

		PvPFindOpponentScreen screen = ScreenManager.Instance.PushScreen<PvPFindOpponentScreen>(null);

		switch(UnityObjectNameCache.GetName(this.gameObject))
		{
			case "battleFriend":
				// Set before Setup because the friend path fills the list at once, and
				// PopulateOpponentList reads isFriend.
				Singleton<PvPManager>.Instance.isFriend = true;
				screen.SetupForFriendsCharacterList();
				break;

			case "battleRandomByPower":
				Singleton<PvPManager>.Instance.isFriend = false;
				screen.SetupForFindNewOpponentList();
				break;
				
			// Names other than these two still push the screen, but leave it unfilled.
			default:
				GARLETORDebug.LogError("BattleType not defined!");
			break;
		}
	}

	public void BattleTypeSelected()
	{
		Singleton<EventBus>.Instance.Send<OnPvPBattleSelect>(new OnPvPBattleSelect(){id = battleTypeID, text = contextualText});
	}
}

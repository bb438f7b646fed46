/*
 * While enabled, shows the text of each OnPvPBattleSelect event in contextualText, so the label
 * follows whichever battle type was last selected.
 */
using carnage.common.services.pvp;
using TalviNia;
using Rules;
using UnityEngine;

public class PvPBattleSelection : MonoBehaviour 
{
	public UILabel contextualText;

	public GameObject battleSelectionPrefab;

	void OnEnable()
	{
		Singleton<EventBus>.Instance.AddListener<OnPvPBattleSelect>(SetContextualText);
	}

	void OnDisable()
	{
		Singleton<EventBus>.Instance.RemoveListener<OnPvPBattleSelect>(SetContextualText);
	}

	void Start () 
	{
	}

	public void SetContextualText(object sender, OnPvPBattleSelect args)
	{
		this.contextualText.text = args.text;
	}
}

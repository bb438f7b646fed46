/*
 * A character entry in a purchase list. A click sends an OnCharacterItemClick event on the bus,
 * with Purchase false for the entry itself and true for its unlock button. All live entries are
 * kept in a static list, so selecting an owned character can first clear the highlight on every
 * entry.
 */
using System.Collections.Generic;
using Rules;
using UnityEngine;

public class PurchaseCharacter : MonoBehaviour
{
	public GameObject selected;

	[System.NonSerialized]
	public Wargear characterDescription;

	/// <summary>
	/// Shared by all instances. Entries join in Awake and leave in OnDestroy.
	/// </summary>
	private static List<PurchaseCharacter> activeModules = new List<PurchaseCharacter>();

	protected void Awake()
	{
		activeModules.Add(this);
	}

	private void OnDestroy()
	{
		// Clears the highlight on every entry, this one included, before this entry leaves the
		// list.
		PurchaseCharacter.UnselectAll();
		activeModules.Remove(this);
	}

	public void OnCharacterItemClicked()
	{
		Singleton<EventBus>.Instance.Send(new OnCharacterItemClick
		{
			CharacterItem = base.gameObject,
			CharacterDescription = characterDescription,
			Purchase = false
		});
		// Only owned characters get the highlight. The description is looked up again by name in
		// the rules before the ownership check.
		if (CarnageOnlineManager.Instance.Client.OwnsCharacter(RulesManager.Instance().GetByName<Wargear>(characterDescription.name, true)))
		{
			PurchaseCharacter.UnselectAll();
			Select(true);
		}
	}

	public void OnUnlockButtonClicked()
	{
		Singleton<EventBus>.Instance.Send(new OnCharacterItemClick
		{
			CharacterItem = base.gameObject,
			CharacterDescription = characterDescription,
			Purchase = true
		});
	}

	public static void UnselectAll()
	{
		foreach (PurchaseCharacter activeModule in activeModules)
		{
			activeModule.Select(false);
		}
	}

	public void Select(bool isSelected)
	{
		selected.gameObject.SetActive(isSelected);
	}
}

/*
 * When its own object is clicked, shows or hides the options menu according to showOptionMenu and
 * sets each listed UI object to the opposite state. When the click closes the menu, it also saves
 * the settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionsToggleButton : MonoBehaviour
{
	public GameObject optionsMenu;

	public bool showOptionMenu = true;

	public List<GameObject> hideUIList = new List<GameObject>();

	public void Start()
	{
		// The click handler is registered on this button's own object.
		UIEventListener.Get(base.gameObject).onClick += ButtonPress;
	}

	public void ButtonPress(GameObject go)
	{
		if ((bool)optionsMenu)
		{
			optionsMenu.SetActive(showOptionMenu);
			foreach (GameObject hideUI in hideUIList)
			{
				hideUI.SetActive(!showOptionMenu);
			}
			// Settings are saved only by a closing button, and only when the game manager and its
			// saved data exist.
			if (!showOptionMenu && Singleton<GameManager>.Exists && Singleton<GameManager>.Instance.SavedData != null)
			{
				Singleton<GameManager>.Instance.SavedData.SaveSettingsData();
			}
		}
	}
}

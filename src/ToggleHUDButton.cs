/*
 * Each click flips hudON and sets every non-null object in hideList to it, so the first click
 * hides them; an empty list ignores clicks.
 */
using UnityEngine;

public class ToggleHUDButton : MonoBehaviour {
	public GameObject[] hideList;
	bool hudON = true;
	// Use this for initialization
	public void Start () {
		UIEventListener.Get(gameObject).onClick += ButtonPress;
	}
	
	public void ButtonPress(GameObject go)
	{
		if (hideList == null || hideList.Length == 0)
			return;
		
		hudON = !hudON;
		foreach (GameObject obj in hideList)
		{
			if (obj != null)
				obj.SetActive(hudON);
		}
	}
}

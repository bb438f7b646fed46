/*
 * Deactivates this object at start when the saved data holds fewer than two characters, and
 * activates it otherwise.
 */
using UnityEngine;

public class TurnOffIfOnlyOneCharacter : MonoBehaviour
{
	void Start () {
		if (GameManager.Instance.SavedData.PersistentPlayerData.characterDataDict.Count < 2) {
			gameObject.SetActive(false);
		}
		else {
			gameObject.SetActive(true);
		}
	}
}

/*
 * At start, keeps the object active only if the game mode manager holds one of its tags.
 */
using UnityEngine;

public class GameModeObject : MonoBehaviour
{
	public string[] modeTags;

	private void Start()
	{
		bool hasModeTag = false;
		foreach (string tag in modeTags)
		{
			if (Singleton<GameModeManager>.Instance.ContainGameModeTag(tag))
			{
				hasModeTag = true;
				break;
			}
		}
		// An empty tag array deactivates the object.
		base.gameObject.SetActive(value: hasModeTag);
	}

	private void OnDestroy()
	{
	}

	private void Update()
	{
	}
}

using UnityEngine;

public class GameModeObject : MonoBehaviour
{
	/// <summary>
	/// Object stays active only if the current mode has at least one of these tags; empty or null
	/// array disables it.
	/// </summary>
	public string[] modeTags;

	private void Start()
	{
		bool flag = false;
		string[] array = modeTags;
		foreach (string tag in array)
		{
			if (Singleton<GameModeManager>.Instance.ContainGameModeTag(tag))
			{
				flag = true;
				break;
			}
		}
		// Runs once in Start, so later mode changes do not re-evaluate visibility.
		base.gameObject.SetActive(value: flag);
	}

	private void OnDestroy()
	{
	}

	private void Update()
	{
	}
}

/*
 * Wipes the player's saved data, flushes the persistence cache and then re-initializes the game
 * manager's saved data. Aborting does nothing.
 */
using TalviNia;
using UnityEngine;

public class ResetProgressHelper : MonoBehaviour
{
	private void ResetConfirmed()
	{
		SavedData.ClearPlayerSavedData();
		// Runs in this order (clear, flush, then initialize) so Initialize reads the emptied
		// store.
		PersistenceManager.Instance.FlushCache();
		Singleton<GameManager>.Instance.SavedData.Initialize();
	}

	private void ResetAborted()
	{
	}
}

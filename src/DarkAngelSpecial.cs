/*
 * Hides its own GameObject at start when the saved character data holds the "sisterOfBattle" entry
 * or the online client reports a new player.
 */
using UnityEngine;

public class DarkAngelSpecial : MonoBehaviour
{

    void Start()
    {
        if (Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.characterDataDict.ContainsKey("sisterOfBattle")
            || CarnageOnlineManager.Instance.Client.IsNewPlayer)
        {
            this.gameObject.SetActive(false);
        }
    }
}

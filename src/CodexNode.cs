/*
 * A codex entry button. At start it shows the new-entry art when the player's codex list holds an
 * entry named CodexName. A click unlocks that entry, hides the art and opens the codex popup on
 * it. An empty CodexName only logs an error, and the click handler is still attached and logs
 * again.
 */
using System;
using UnityEngine;
using carnage.common.services.players;

public class CodexNode : MonoBehaviour
{
	public string CodexName;
	
	public GameObject IsNewArtParent;
	public UIButton CodexNodeButton;
	
	void Start()
	{
		if(string.IsNullOrEmpty(CodexName))
		{
			GARLETORDebug.LogError("Codex Node created with null or empty CodexName string");
		}
		else
		{
			var player = CarnageOnlineManager.Instance.Client.PlayerClient.player;
			var index = Array.FindIndex( player.Codex, (c) => { return c.name == CodexName;} );
			var unlocked = index != -1;
			IsNewArtParent.SetActive(unlocked);
		}
		
		UIEventListener.Get(CodexNodeButton.gameObject).onClick += CodexNodeButtonClicked;
	}
	
	void CodexNodeButtonClicked(GameObject go)
	{
		if(string.IsNullOrEmpty(CodexName))
		{
			GARLETORDebug.LogError("Codex Node created with null or empty CodexName string");
			return;
		}
		
		CodexManager.UnlockCodexWithCodexName(CodexName);
		
		IsNewArtParent.SetActive(false);
		
		ScreenManager.Instance.PushScreen<CodexPopup>(null);
		CodexManager.Instance.JumpToCodexEntry(CodexName);
	}
}

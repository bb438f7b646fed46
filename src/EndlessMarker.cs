/*
 * Trigger that, when the main player enters, activates the next level node on the configured
 * layer. Once at least minimumToDespawn nodes are active, it deactivates one, so the number of
 * loaded nodes stays bounded.
 */
using UnityEngine;

using Rules;

public class EndlessMarker : MonoBehaviour 
{
	public string layerName = "GAMEPLAY";
	PrefabGroupLayer layer = PrefabGroupLayer.GAMEPLAY;

	//Minimum count of loaded nodes to start unloading nodes
	public int minimumToDespawn = 10;

	public void Start()
	{
		// The layer name is resolved here; until Start runs, the GAMEPLAY field default applies.
		layer = RulesAffectCallbacks.GetLayer( layerName );
	}

	public void OnDestroy()
	{
	}

	public void OnTriggerEnter(Collider other)
	{
		if(
			Singleton<LevelManager>.Exists
			&& other.gameObject == Singleton<LevelManager>.Instance.MainPlayer.go
			)
		{
			Singleton<LevelManager>.Instance.ActivateNextNode(layer);

			var nodes = Singleton<LevelManager>.Instance.GetActiveNodes(layer);
			if(nodes.Count >= minimumToDespawn)
				Singleton<LevelManager>.Instance.DeactivateNode(layer);
		}
	}
}

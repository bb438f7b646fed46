/*
 * Tracks destructible level pieces so that a mega boss can knock out every piece within a
 * horizontal range. Enabled pieces join a static master list. DestroyWithinHorizDistance plays
 * each hit piece's VFX trigger, deactivates the piece and takes it off the list. On first enable,
 * nodeLookup groups pieces under their nearest parent scene node, and destroying a piece removes
 * its node's whole entry.
 */
using UnityEngine;
using System.Collections.Generic;

using Rules;

public class MegaBossDestructible : LevelObject
{
	public static List<MegaBossDestructible> mbDestructibleMasterList = new List<MegaBossDestructible>();

	public static Dictionary<GameObject, List<GameObject>> nodeLookup
		= new Dictionary<GameObject, List<GameObject>>();

	private bool init = false;

	public string vfxTriggerName = "bossPlatformDestroyed";

	private bool beenDisabled = true;

	/// <summary>
	/// Preloads the destruction VFX trigger while characters are spawned.
	/// </summary>
	public override void SpawnCharacters()
	{
		Utilities.LoadHelper.Preload(RulesManager.Instance().GetByName<VFXTrigger>(vfxTriggerName, true));
	}

	public static void DestroyWithinHorizDistance(GameObject go_MegaBoss, float horizDistance)
	{
		List<MegaBossDestructible> toRemove = new List<MegaBossDestructible>();
		Vector3 megaBossPos = go_MegaBoss.transform.position;

		for (int index = 0; index < mbDestructibleMasterList.Count; index++)
		{
			// Only x distance counts: with horizDistance 3, a piece at x 12 is hit by a boss at x
			// 10 whatever its height or depth.
			if (Mathf.Abs(mbDestructibleMasterList[index].gameObject.transform.position.x - megaBossPos.x) <= horizDistance)
			{
				toRemove.Add(mbDestructibleMasterList[index]);
				mbDestructibleMasterList[index].beenDisabled = true;

				VFXTrigger 	trigger = RulesManager.Instance().GetByName<VFXTrigger>(mbDestructibleMasterList[index].vfxTriggerName, true);

				Transform	thisTransform = mbDestructibleMasterList[index].transform;

				Singleton<VFXManager>.Instance.PlayVFX(trigger, thisTransform, thisTransform.position, null);

				mbDestructibleMasterList[index].gameObject.SetActive(false);
			}
		}

		// Removal waits until the scan finishes, so the first loop's indices stay valid.
		for (int index = 0; index < toRemove.Count; index++)
		{
			mbDestructibleMasterList.Remove(toRemove[index]);
		}
	}

	private void OnEnable()
	{
		if (!init)
		{
			GameObject firstParentWCS = Utilities.GameObjectHelpers.GetFirstParentWithComponent<CommonSceneNode>(this.gameObject);
			if(firstParentWCS != null)
			{
				if (!nodeLookup.ContainsKey(firstParentWCS))
				{
					nodeLookup.Add(firstParentWCS, new List<GameObject>());
				}
				
				nodeLookup[firstParentWCS].Add(this.gameObject);
			}

			init = true;
        }

		// beenDisabled keeps a piece from being listed twice. It starts true, so the first enable
		// adds the piece.
		if (beenDisabled)
		{
			mbDestructibleMasterList.Add(this);
			beenDisabled = false;
		}
	}

	private void OnDestroy()
	{
		GameObject firstParentWCS = Utilities.GameObjectHelpers.GetFirstParentWithComponent<CommonSceneNode>(this.gameObject);
		
		if (firstParentWCS != null)
		{                                   
			if (nodeLookup.ContainsKey(firstParentWCS))
			{
				nodeLookup.Remove(firstParentWCS);
			}
		}

		mbDestructibleMasterList.Remove(this);
		beenDisabled = true;
    }
}

/*
 * Holds the static NGUI helpers and abstract hooks a campaign screen uses. A concrete subclass
 * answers mission selection, node linking, level start and navigation calls. The static methods
 * find objects by name, switch on one child of a panel, fill UILabel text either directly or
 * through a LocManager lookup, and set UISprite names with optional pixel-size scaling. Lookups go
 * through UnityObjectNameCache.GetName and Transform.Find, so every helper depends on exact child
 * names.
 */
using System.Collections.Generic;
using UnityEngine;
using TalviNia;

public abstract class CampaignCallbacks : MonoBehaviour
{
	public abstract void SelectMission(CampaignManager.MissionDesc missionDesc);
	public abstract void SelectLockedMission(CampaignManager.MissionDesc missionDesc);
	public abstract void SelectCollectMission(CampaignManager.MissionDesc missionDesc);
	public abstract void SetVisualLink(GameObject currentNodeForLink, Vector3 node1Position, Vector3 node2Position);
	public abstract void OnPlayLevel(GameObject go);
	public abstract void OnRegisterNodeButton(NodeButton nodeButton);

	public abstract void AdvanceToNextCampaign();
	public abstract void ReturnToPreviousCampaign();
	public abstract void ReturnToCampaign(GameObject go);

	public abstract void ReturnToMainMenu();
	public abstract void OpenInventory();
	public abstract void OpenShop();
	public abstract void GoToPvp();

	/// <summary>
	/// The base implementation does nothing to the node and returns false.
	/// </summary>
	public virtual bool SetupNodeVisually(Rules.Node node, GameObject nodeObject, NodeButton nodeButton)
	{
		return false;
	}
	
	/// <summary>
	/// Resources.FindObjectsOfTypeAll also returns inactive objects. The loop walks the array from
	/// the end, so matches come back in the reverse of Unity's order, and an empty list means no
	/// name matched.
	/// </summary>
	public static List< T > FindInactiveGameObject<T>(string name) where T : Object
	{
		List<T> ret = new List<T>();
		Object[] objects = Resources.FindObjectsOfTypeAll(typeof(T));
		for (int i = objects.Length - 1; i >=0; --i)
		{
			Object o = objects[i];
			if (UnityObjectNameCache.GetName(o).Equals(name))
			{
				ret.Add( o as T);
			}
		}
		return ret;
	}

	/// <summary>
	/// Each direct child whose name equals childName is activated and every other child is
	/// deactivated, so with no match the whole panel goes dark; deeper descendants are not touched.
	/// </summary>
	public static void SetActiveChild(GameObject panel, string childName)
	{
		foreach(Transform childTransform in panel.transform)
		{
			if (UnityObjectNameCache.GetName(childTransform).Equals(childName))
			{
				childTransform.gameObject.SetActive(true);
			}
			else
			{
				childTransform.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same switch, applied to the children of the container found under panel rather than to
	/// panel's own children.
	/// </summary>
	public static void SetActiveChild(GameObject panel, string containerName, string childName)
	{
		Transform container = panel.transform.Find(containerName);
		foreach(Transform childTransform in container)
		{
			if (UnityObjectNameCache.GetName(childTransform).Equals(childName))
			{
				childTransform.gameObject.SetActive(true);
			}
			else
			{
				childTransform.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The localized text ends up on the UILabel at panel/componentName/labelName.
	/// </summary>
	public static void SetLabelLocID(GameObject panel, 
	                                 string componentName, /* container or group or whatever */
	                                 string labelName, 
	                                 string locID)
	{
		string text = LocManager.Instance.GetLocString(locID);
		SetLabelText(panel, componentName, labelName, text);
	}

	/// <summary>
	/// Unlike the GameObject overloads, this does no checks or logging.
	/// </summary>
	public static void SetLabelText(Transform panelTransform, string labelName, string text)
	{
		UILabel component= panelTransform.Find(labelName).GetComponent<UILabel>();
		component.text = text;
	}

	public static void SetLabelText(GameObject panel, 
	                                 string componentName, /* container or group or whatever */
	                                 string labelName, 
	                                 string text)
	{
		Transform labelTransform = panel.transform.Find(componentName).Find(labelName);
		// A missing label transform and a missing UILabel are each logged with their own message.
		if(labelTransform != null)
		{
			UILabel uiLabel = labelTransform.GetComponent<UILabel>();
			if(uiLabel != null)
			{
				uiLabel.text = text;
			}
			else
			{
				GARLETORDebug.LogError("SetLabelText - bad parameters, no UI Label");
			}
		}
		else
		{
			GARLETORDebug.LogError("SetLabelText - bad parameters");
		}
	}

	public static void SetLabelLocID(GameObject panel, 
	                                 string labelName, 
	                                 string locID)
	{
		
		string text = LocManager.Instance.GetLocString(locID);
		SetLabelText(panel, labelName, text);
	}
	
	public static void SetLabelText(GameObject panel, 
	                                 string labelName, 
	                                 string text)
	{
		Transform labelTransform = panel.transform.Find(labelName);
		// A missing transform is logged, but a transform without a UILabel is skipped silently.
		if(labelTransform != null)
		{
			UILabel uiLabel = labelTransform.GetComponent<UILabel>();
			if(uiLabel != null)
			{
				uiLabel.text = text;
			}
		}
		else
		{
			GARLETORDebug.LogError("SetLabelText - bad parameters");
		}
	}

	public static void SetSprite(GameObject panel, 
	                                 string componentName, /* container or group or whatever */
	                                 string spriteName,
	                                 bool resize = true)
	{
		Transform componentTransform = panel.transform.Find(componentName);
		if(componentTransform != null)
		{
			UISprite uiSprite = componentTransform.GetComponent<UISprite>();
			if(uiSprite != null)
			{
				SetSprite(uiSprite, spriteName, resize);
			}
			else
			{
				GARLETORDebug.LogError("SetSprite - bad parameters, couldnt find the UISprite");
			}
		}
		else
		{
			GARLETORDebug.LogError("SetSprite - bad parameters, couldnt find the componentTransform");
		}
	}

	/// <summary>
	/// With resize on, the transform's scale is set to the sprite's pixel size from its atlas,
	/// keeping the sign of each axis. For example, a 64x32 sprite on scale (-1, 1, 1) ends at (-64,
	/// 32, 1), still mirrored on x, and z is reset to 1.
	/// </summary>
	public static void SetSprite(UISprite uiSprite, 
	                                 string spriteName,
	                                 bool resize = true)
	{
		uiSprite.spriteName = spriteName;
		
		if(resize)
		{
			// resize sprite to desired size
			UISpriteData spriteData = uiSprite.atlas.GetSprite(uiSprite.spriteName);
			Vector3 newScale = uiSprite.transform.localScale;
			
			// account for negative scale (mirrored sprites)
			newScale.x = Mathf.RoundToInt(spriteData.width)  * Mathf.Sign(newScale.x);
			newScale.y = Mathf.RoundToInt(spriteData.height) * Mathf.Sign(newScale.y);
			newScale.z = 1;
			
			uiSprite.transform.localScale = newScale;
		}
	}
	
}

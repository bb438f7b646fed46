/*
 * Loads campaign floor prefabs from the maps path through AssetManager, parents each one under
 * this object and shows one floor at a time. The chosen index is remembered per active character
 * in PlayerPrefs under the character name plus "_floor". ShowFloor only hides and marks the old
 * floor; DestroyPrevious must be called afterwards to destroy it and drop it from the cache. Each
 * switch clears the campaign node buttons and announces the new CampaignMap on the EventBus.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Studio/NGUI Helper/CampaignFloorManager")]
public class CampaignFloorManager : MonoBehaviour
{
	public string[] m_floorPrefabs;

	public static CampaignFloorManager Instance = null;

	public static bool Exists
	{
		get { return Instance != null; }
	}

	/// <summary>
	/// This is valid only once a floor has been shown; before that, the empty name is not a key and
	/// the lookup throws.
	/// </summary>
	public CampaignMap CurrentMap
	{
		get{ return floors[_currentFloorName];}
	}
	
	private int _currentFloorIndex = -1;
	private string _currentFloorName = string.Empty;
	private Dictionary<string, CampaignMap> floors = new Dictionary<string, CampaignMap>();
	#region Unity methods
	private void Awake()
	{
		Instance = this;
		UpdateFloor();
	}
	#endregion

	public void UpdateFloor()
	{
		if (GetFloorForActiveCharacter() != -1)
		{
			ShowFloor(GetFloorForActiveCharacter());
		}
	}

	/// <summary>
	/// Returns -1 outside play mode, so under ExecuteInEditMode, Awake loads no floor in the
	/// editor. In play mode, a character with no saved key starts on floor 0.
	/// </summary>
	public int GetFloorForActiveCharacter()
	{
		if (Application.isPlaying)
		{
			if (PlayerPrefs.HasKey(CarnageOnlineManager.Instance.Client.ActiveCharacterName + "_floor"))
			{
				return PlayerPrefs.GetInt(CarnageOnlineManager.Instance.Client.ActiveCharacterName + "_floor");
			}
			else
			{
				return 0;
			}
		}
		return -1;
	}

	public bool IsNewFloorCurrentFloor()
	{
		if (GetFloorForActiveCharacter() == -1 || _currentFloorIndex == -1)
		{
			return false;
		}
		else
		{
			return GetFloorForActiveCharacter() == _currentFloorIndex;
		}
	}
	
	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			Singleton<AssetManager>.Instance.UnloadByPath(m_mapsBasePath);
			Singleton<AssetManager>.Instance.ReleaseAllAssets();
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
	
	private bool destroy = false;
	private string previousFloorName = null;

	/// <summary>
	/// Only the most recently hidden floor is tracked, so a second switch before this call replaces
	/// previousFloorName.
	/// </summary>
	public void DestroyPrevious()
	{
		if(destroy == true)
		{
			destroy = false;
			GameObject.Destroy(floors[previousFloorName].gameObject);
			floors.Remove(previousFloorName);
		}
	}

	public GameObject ShowFloor(int floorNum)
	{
		//turn off current floor
		if(floorNum != _currentFloorIndex)
		{
			Singleton<CampaignManager>.Instance.ClearCampaignNodeButtons();
			
			if(floors.ContainsKey(_currentFloorName))
			{
				if(floors[_currentFloorName].gameObject != null)
				{
					destroy = true;
					previousFloorName = _currentFloorName;
					floors[previousFloorName].gameObject.SetActive(false);
				}
			}
			
			_currentFloorIndex = floorNum;
			_currentFloorName = m_floorPrefabs[floorNum];
			

			PlayerPrefs.SetInt(CarnageOnlineManager.Instance.Client.ActiveCharacterName + "_floor", floorNum);
			PlayerPrefs.Save();

			// turn on new floor
			EnsureFloorIsLoaded(_currentFloorName);
			floors[_currentFloorName].gameObject.SetActive(true);
			
			Singleton<EventBus>.Instance.Send(new OnCampaignMapChange() {NewMap = floors[_currentFloorName] });
			return floors[_currentFloorName].gameObject;
		}
		return null;
	}
	
	public GameObject ShowFloor(string floorName)
	{
		// Unlike the int overload, this returns the floor object even when it was already current,
		// because the lookup after ShowFloor ignores that call's result.
		for(int i = 0; i < m_floorPrefabs.Length; ++i)
		{
			if(m_floorPrefabs[i] == floorName)
			{
				ShowFloor(i);
				return floors[_currentFloorName].gameObject;
			}
		}

		GARLETORDebug.LogError("$$ CampaignFloorManager.ShowFloor " + floorName + " does not exist");
		return null;
	}

	public string GetCurrentFloorName()
	{
		return _currentFloorName;
	}
	
	public int GetCurrentFloor()
	{
		return _currentFloorIndex ;
	}

	private void EnsureFloorIsLoaded(string floorName )
	{
		if (!floors.ContainsKey(floorName) )
		{
			GameObject go = Singleton<AssetManager>.Instance.GetAsset(floorName, m_mapsBasePath) as GameObject;
			GameObject campaignFloor =  NGUITools.AddChild(gameObject, go);
			campaignFloor.name =floorName;
			floors[floorName] =  campaignFloor.GetComponent < CampaignMap>();
		}
	}

	private const string m_mapsBasePath = "Campaign/Maps/";
}

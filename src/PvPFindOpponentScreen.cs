/*
 * Lists PvP opponents, from a server search or from friends' user data, and gives each entry a
 * live 3D preview. For each opponent shown, PopulateOpponentList spawns the character model and a
 * dedicated camera that renders into a new RenderTexture shown in the item's UITexture. Models and
 * cameras are kept in parallel lists, index for index. OnDisable walks those lists to destroy each
 * pair together with its texture.
 */
using carnage.common.services.pvp;
using online.common.services;
using System;
using TalviNia;
using System.Collections.Generic;
using Rules;
using UnityEngine;
using Utilities;

public class PvPFindOpponentScreen : UIScreen
{
	public UIScrollView m_uiScrollView;
	public ScrollViewModule m_scrollViewModule;
	public GameObject pvpOpponentSelectionItemPrefab;

	public List<GameObject> listOfModels;
	public List<GameObject> listOfCameras;

	public override void OnPush()
	{
		base.OnPush();
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
		// Pairs with the subscription in SetupForFindNewOpponentList.
		Singleton<PvPManager>.Instance.pvpOpponentReceived -= PopulateOpponentList;

		for(int i = listOfModels.Count - 1; i >= 0; --i)
		{
			Destroy(listOfModels[i]);
			if (listOfCameras[i] != null)
			{
				Camera cam = listOfCameras[i].GetComponent<Camera>();
				// The texture is detached from the camera and then destroyed on its own, because a
				// RenderTexture made with new is not freed when the camera object is destroyed.
				RenderTexture rt = cam.targetTexture;
				cam.targetTexture = null;
				if (rt != null)
				{
					Destroy(rt);
				}
			}
			Destroy(listOfCameras[i]);
		}

		listOfModels.Clear();
		listOfCameras.Clear();
	}

	public void SetupForFindNewOpponentList()
	{
		// Subscribed before FindOpponent so the reply, which arrives through the event rather than
		// a return value, is caught.
		Singleton<PvPManager>.Instance.pvpOpponentReceived += PopulateOpponentList;
		Singleton<PvPManager>.Instance.FindOpponent();
	}

	public void SetupForFriendsCharacterList()
	{
		List<pvpOpponentDTO> friendsListToPvP = new List<pvpOpponentDTO>();

		foreach(UserInfo friend in Singleton<FriendsList>.Instance.Friends.Values)
		{
			// Only friends with victoryPoints are listed, and for them the other stat keys are
			// read straight from meta.
			if(friend.meta.ContainsKey("victoryPoints"))
			{
				pvpOpponentDTO copy = new pvpOpponentDTO();
				copy.userid = Convert.ToInt64(friend.id);
				copy.playerName = friend.displayName;
				copy.victoryPoint = Convert.ToInt32(friend.meta["victoryPoints"]);
				copy.characterLevel = Convert.ToInt32(friend.meta["characterLevel"]);
				copy.characterPower = Convert.ToInt32(friend.meta["characterPower"]);
				copy.win = Convert.ToInt32(friend.meta["win"]);
				copy.loss = Convert.ToInt32(friend.meta["loss"]);
				copy.bloodOreReward = (long)1000L;
				copy.victoryPointsReward = (long)0;
				copy.characterName = friend.meta["characterName"];
				// A friend's gear is not in their user data: their character is shown and fought bare.
				copy.wargear = new Dictionary<string, string>();
				friendsListToPvP.Add(copy);
			}
		}

		PopulateOpponentList(friendsListToPvP.ToArray());
	}

	public void PopulateOpponentList(pvpOpponentDTO[] opponentList)
	{

		m_scrollViewModule.RemoveAll();

		int numOpponentsToShow = Singleton<PvPManager>.Instance.defaultOpponentToShow;
		// Friends are always shown in full. Searches show at most defaultOpponentToShow, so 10
		// results with a default of 5 show 5, and 3 results show 3.
		if(Singleton<PvPManager>.Instance.isFriend || opponentList.Length < numOpponentsToShow)
		{
			numOpponentsToShow = opponentList.Length;
		}

		for(int i=0;i<numOpponentsToShow;i++)
		{
			pvpOpponentDTO opponent = opponentList[i];
			GameObject oppItem = m_scrollViewModule.AddItem(pvpOpponentSelectionItemPrefab);
			PvPOpponentSelectionItem opponentSelectionItem = oppItem.GetComponentInChildren<PvPOpponentSelectionItem>();

			UITexture tex = opponentSelectionItem.marineTexture;
			// Sized to the item's UITexture.
			RenderTexture rt = new RenderTexture(tex.width, tex.height, 1, RenderTextureFormat.ARGB32);
			tex.mainTexture = rt;

			opponentSelectionItem.Init(opponent);

			GameObject cameraCopy = new GameObject("camera_"+opponent.characterName);

			if (cameraCopy != null)
			{
				cameraCopy.AddComponent<Camera>();
				// The alpha 0 background leaves only the model visible on the texture.
				cameraCopy.GetComponent<Camera>().backgroundColor = (new Color(0f, 0f, 0f, 0f));
				// Each preview gets its own x offset of -10 per index (i = 0 gives -10, i = 2
				// gives -30), matched by the model below. The camera sits 8 units from its model
				// along z, so it frames only that model.
				cameraCopy.GetComponent<Camera>().transform.localPosition = new Vector3(-10f * (i+1), 0f, -48f);
				cameraCopy.GetComponent<Camera>().transform.localRotation = new Quaternion(0f, 180f, 0f, 0f);
				cameraCopy.GetComponent<Camera>().targetTexture = rt;
				cameraCopy.GetComponent<Camera>().fieldOfView = 40f;
				cameraCopy.GetComponent<Camera>().rect = new Rect(0f, 0f, 1f, 1.4f);
			}

			listOfCameras.Add(cameraCopy);

			Rules.Object characterDefinition = RulesManager.Instance().GetByName<Rules.Object>(opponent.characterName);
			GameObject characterModel = WorldObjectHelpers.SpawnObject(null, opponent.characterName, characterDefinition,new Vector3(-10f *(i+1), -1.5f, -56f), new Quaternion(0f,0f,0f,0f) ); 
			ComponentAccessor characterModelAccessor = ComponentAccessor.GetAccessor(characterModel);

			characterModelAccessor.go.transform.Rotate(25f, 25f, 0f); 

			List<string> listWeaponNames = new List<string>(opponent.wargear.Keys);

			WargearManager wargearManagerCopy  = characterModelAccessor.go.GetComponent<WargearManager>();
			wargearManagerCopy.ClearEquipment();

			// Zeroed so the preview model neither falls nor moves forward.
			characterModelAccessor.movementController.m_gravity = 0f;
			characterModelAccessor.movementController.m_constantForwardSpeed = 0f;
			
			characterModelAccessor.go.tag = Rules.AllegianceTeam.Team1.ToString();
			characterModelAccessor.go.name = "model_"+opponent.characterName;
			characterModelAccessor.characterManager.BuildCombinedModel();

			// making sure landing page animation doesn't play
			characterModelAccessor.go.GetComponent<AnimationController>().ForceInput("LandingPage", false);

			characterModelAccessor.go.SetActive(true);

			listOfModels.Add(characterModel);

		}

		m_uiScrollView.ResetPosition();
		m_scrollViewModule.Reposition();
	}
}

/*
 * Runs a screen where the player browses playable characters in a centred grid, views each one's
 * attributes and unlocks new ones with hard currency. On the first push PopulateCharacterGrid
 * builds one entry per character, each with its own camera rendering a spawned model into a
 * texture. Clicks arrive through the event bus in HandleCharacterItemClicked, which centres the
 * entry and then either selects it or starts a purchase. CharacterSelected records the last owned
 * character viewed in lastChar, and OnPop asks the server to switch to it when it differs from the
 * character that was active on push.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using carnage.client;
using carnage.common.services.players;
using online.common.services.itemtx;
using TalviNia;
using Rules;
using UnityEngine;

public class PurchaseCharacterScreenContext : RagTagScreen {
	public UIGrid m_StoreGrid;

	public UICenterOnChild centerGrid;
	public GameObject m_StoreCharacterPrefab;

    public UILabel currentCharacterDescription;

    [SerializeField] private UIGrid currentAttributeGrid;
    [SerializeField] private UILabel currentLevelLabel;
    [SerializeField] private GameObject itemAttributePrefab;

	[SerializeField] private GameObject backButton;
	[SerializeField] private GameObject optionButton;
	[SerializeField] private PlayerBarModule playerBarModule;

	[SerializeField] private GameObject selectLeftButton;
	[SerializeField] private GameObject selectRightButton;
	/// <summary>
	/// The transform last passed to CenterOn; SelectLeftCharacter and SelectRightCharacter find its
	/// index among the grid children and step from there.
	/// </summary>
	private Transform currentCenter;

	private string m_selectedCharacterName = string.Empty;
    private GameObject previouslySelectedCharacter;
	/// <summary>
	/// initChar is the active character at push time; lastChar changes only when an owned character
	/// is selected, and OnPop compares the two.
	/// </summary>
	private string initChar = string.Empty;
	private string lastChar = string.Empty;
    /// <summary>
    /// The centred object recorded at the end of the previous click, so a purchase click acts only
    /// on an entry that was already centred before that click.
    /// </summary>
    private GameObject realCenteredObject;

	/// <summary>
	/// Hold the pending character while the early-unlock popup is open;
	/// PurchaseCharacterPostConfirmation consumes them and clears them.
	/// </summary>
	private GameObject confirmationCharacter;
	private Wargear confirmationCharacterDescription;

	public override void Awake() {
		base.Awake();
		CharacterManager.GetOrCreateWargearLightingRig();
	}

	public override void OnPush() {
        base.OnPush();

		backButton.SetActive(true);
		optionButton.SetActive(false);

		this.m_selectedCharacterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        initChar = m_selectedCharacterName;

		// The inspector value is replaced by the component found on the store grid, so
		// centerGrid.transform is the grid's transform in every later lookup.
		centerGrid = m_StoreGrid.gameObject.GetComponent<UICenterOnChild>();
		centerGrid.onFinished += FinishedCentering;

		Singleton<EventBus>.Instance.SetListener<OnCharacterItemClick>(this.HandleCharacterItemClicked);

		// The grid is built only once. PopulateCharacterGrid runs at once as the argument, and
		// only the centring waits 0.2 seconds, after the entries have been repositioned.
		if(m_StoreGrid.transform.childCount == 0) {
			StartCoroutine(this.DelayedCenterOn(PopulateCharacterGrid()));
		}
		else {
			// On later pushes the existing entries are reused: the first entry whose name contains
			// the active character's name is selected and centred.
			for(int i = 0, count1 = m_StoreGrid.transform.childCount; i < count1; i++) {
				GameObject itemEntry = m_StoreGrid.transform.GetChild(i).gameObject;
				if(itemEntry.name.Contains(m_selectedCharacterName)) {
					Wargear description = RulesManager.Instance().GetByName<Wargear>(m_selectedCharacterName);
					CharacterSelected(itemEntry, description);
					CenterOn(itemEntry);
					break;
				}
			}
		}

		playerBarModule.RefreshPlayerStats(false);
	}

	/// <summary>
	/// Returns the Wargear of the first playable name that appears inside the object's name, or
	/// null when none does. If one name is contained in another, the earlier one in the list wins.
	/// </summary>
	private Wargear GetCharacterWargear(GameObject target) {
		List<string> characters = GameTuningData.Get().playableCharacterNames;
		for(int i = 0, count1 = characters.Count; i < count1; i++) {
			string item = characters[i];
			if(target.name.Contains(item)) {
				return RulesManager.Instance().GetByName<Wargear>(item);
			}
		}
		return null;
	}

	/// <summary>
	/// A generic IEnumerator still works with StartCoroutine, because it also implements the
	/// non-generic IEnumerator.
	/// </summary>
	private IEnumerator<WaitForSeconds> DelayedCenterOn(GameObject target) {
		yield return new WaitForSeconds(0.2f);
		CenterOn(target);
	}

	/// <summary>
	/// Besides centring, this hides the left arrow on the first child and the right arrow on the
	/// last, so with a single child both are hidden.
	/// </summary>
	private void CenterOn(GameObject target) {
		centerGrid.CenterOn(target.transform);
		currentCenter = target.transform;
		int childCount = centerGrid.transform.childCount;
		if(target.transform == centerGrid.transform.GetChild(0)) {
			selectLeftButton.SetActive(false);
		}
		else {
			selectLeftButton.SetActive(true);
		}

		if(target.transform == centerGrid.transform.GetChild(childCount - 1)) {
			selectRightButton.SetActive(false);
		}
		else {
			selectRightButton.SetActive(true);
		}
	}

	/// <summary>
	/// Moves to the child before currentCenter, then centres and selects it; CenterOn has hidden
	/// this arrow whenever the first child is centred.
	/// </summary>
	public void SelectLeftCharacter() {
		for(int i = 0, count = centerGrid.transform.childCount; i < count; i++) {
			if(centerGrid.transform.GetChild(i) == currentCenter) {
				GameObject resultCharacter = centerGrid.transform.GetChild(i - 1).gameObject;
				CenterOn(resultCharacter);
				CharacterSelected(resultCharacter, GetCharacterWargear(resultCharacter));
				break;
			}
		}
	}
	public void SelectRightCharacter() {
		for(int i = 0, count = centerGrid.transform.childCount; i < count; i++) {
			if(centerGrid.transform.GetChild(i) == currentCenter) {
				GameObject resultCharacter = centerGrid.transform.GetChild(i + 1).gameObject;
				CenterOn(resultCharacter);
				CharacterSelected(resultCharacter, GetCharacterWargear(resultCharacter));
				break;
			}
		}
	}

    /// <summary>
    /// Switches only when lastChar differs from initChar. Resetting previouslySelectedCharacter
    /// makes the next push's CharacterSelected call refresh the panel instead of clearing the
    /// selection.
    /// </summary>
    public override void OnPop()
    {
        base.OnPop();

        if (!string.Equals(initChar, lastChar))
        {
            SwitchCharacter(lastChar);
        }

		Singleton<EventBus>.Instance.RemoveListener<OnCharacterItemClick>(this.HandleCharacterItemClicked);

        previouslySelectedCharacter = null;
    }

    /// <summary>
    /// Escape, which is also the Android back key in Unity, closes this screen.
    /// </summary>
    public void Update()
    {
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ScreenManager.Instance.PopScreen();
		}
	}

    /// <summary>
    /// All the work runs in the callback, which fires only after the confirmation popup is
    /// accepted. Currency is spent on the client first, and the unlock request is sent only if
    /// SpendCurrency succeeds. A successful response updates the item cache, logs the spend, marks
    /// the entry as current, animates the player bar and unlocks the codex entry.
    /// </summary>
    private void PurchaseCharacter(GameObject characterItem, Wargear characterDescription) {
	    CarnageClient carnageClient = CarnageOnlineManager.Instance.Client;

	    GameLogicFunctions.PurchaseConfirmationCallback callback = () => {
		    if (carnageClient.SpendCurrency(GameConst.Currency.Hard, characterDescription.premiumprice)) {

			    Singleton<LucyRequestDispatcher>.Instance.Call<UnlockCharacterResponse>(CarnageOnlineManager.Instance.Client.PlayerClient.UnlockCharacter(characterDescription.id).WithSuccessHandler(res => {
					if (res.successful) {
						CarnageOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(res.itemTx);
						CarnageLeanplum.VirtualCurrencyCharacterEvent(characterDescription, GameConst.Currency.Hard, characterDescription.premiumprice, "Purchase Character");

						SetCharacterPurchaseCurrent(characterItem);

						Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs() { AnimateChange = true });

						if (CodexManager.Instance != null) {
							CodexManager.Instance.UnlockCodex(characterDescription.name);
						}
					}
			}), "lucyDiedInAFireMessage", "lucyDiedInAFireTitle", false);
		    }
	    };

	    GameLogicFunctions.PushPurchaseConfirmationPopup(GameConst.Currency.Hard, characterDescription.premiumprice, callback);
    }

    /// <summary>
    /// Builds one entry per playable name and returns the entry that matches initChar, or null if
    /// none does. Each character gets a camera and a model placed at x = -10*(i+1). For example, i
    /// = 2 puts both at x = -30, with the camera at z -49 facing the model at z -56.
    /// </summary>
    public GameObject PopulateCharacterGrid(){
		List<string> characters = GameTuningData.Get().playableCharacterNames;
		CarnageClient client = CarnageOnlineManager.Instance.Client;
		GameObject primaryCharacter = null;

		for(int i = 0, count1 = characters.Count; i < count1; i++) {
			string item = characters[i];
			GameObject itemEntry = NGUITools.AddChild(m_StoreGrid.gameObject, m_StoreCharacterPrefab);
			Wargear characterDescription = RulesManager.Instance().GetByName<Wargear>(item);

			itemEntry.GetComponent<PurchaseCharacter>().characterDescription = characterDescription;

			// The matching entry is selected while the grid is still being built, which fills the
			// description and attribute panels before the first centring.
			if(string.Equals(characterDescription.name, initChar)) {
                CharacterSelected(itemEntry, characterDescription);
				primaryCharacter = itemEntry;
            }

			UIButtonMessage button = itemEntry.GetComponent<UIButtonMessage>();
			if(button != null) {
				button.target = this.gameObject;
			}

			ModuleContext mc = itemEntry.GetComponent<ModuleContext>();

			UITexture modelTexture = mc.GetUITexture("MARINE_TEXTURE");

			// The render texture is sized to the UITexture it feeds, so each preview renders at
			// the widget's pixel size.
			RenderTexture renderTexture = new RenderTexture(modelTexture.width, modelTexture.height, 1, RenderTextureFormat.ARGB32);
			modelTexture.mainTexture = renderTexture;

			GameObject cameraObject = new GameObject("camera_" + characterDescription.locName.id + " (PurchaseCharacterScreenContext.cs)");

			if(cameraObject != null) {
				Camera camera = cameraObject.AddComponent<Camera>();
				camera.backgroundColor = new Color(0, 0, 0, 0);
				camera.transform.localPosition = new Vector3(-10*(i + 1), 0, -49);
				camera.transform.localRotation = new Quaternion(0, 180, 0, 0);
				camera.targetTexture = renderTexture;

				camera.fieldOfView = 40f;

				camera.rect = new Rect(0, 0, 1, 1.4f);
			}

			Rules.Object rulesObject = RulesManager.Instance().GetByName<Rules.Object>(characterDescription.name);
			GameObject itemObject = Utilities.WorldObjectHelpers.SpawnObject(null, characterDescription.name, rulesObject, new Vector3(-10 * (i+1), -1.5f, -56), new Quaternion(0, 0, 0, 0));

			if(itemObject != null) {
				List<WargearManager.WargearData> WargearList = new List<WargearManager.WargearData>();

				// Owned characters show their equipped items at their real levels, and unowned
				// ones show the loot generated by lootOnCreation at level 1 with no augmentors.
				bool owned = client.OwnsCharacter(characterDescription);
				if (owned) {
					ItemInstanceDTO[] equippedItems = client.GetCharacterEquippedItems(characterDescription.id).ToArray();

					for (int j = 0, count = equippedItems.Length; j < count; j++) {
						ItemInstanceDTO itemInstance = equippedItems[j];
						Wargear wargear = itemInstance.GetWargear();
						WargearList.Add(new WargearManager.WargearData(wargear.name, itemInstance.level, itemInstance.GetMaxLevel(), itemInstance.GetAugmentors()));
					}
				}
				else {
					List<string> loot = rulesObject.lootOnCreation.Execute(1, rulesObject);
					foreach(string lootItem in loot) {
						WargearList.Add(new WargearManager.WargearData(lootItem, 1, 1, new AugmentorInstance[0]));
					}
				}

				WargearManager wargearManager = itemObject.GetComponent<WargearManager>();
				wargearManager.ClearEquipment();
				wargearManager.EquipWargear(WargearList);
				// Gravity and forward speed are zeroed so the preview model stays at its spawn
				// position.
				itemObject.GetComponent<MovementController>().m_gravity = 0;
				itemObject.GetComponent<MovementController>().m_constantForwardSpeed = 0;
				itemObject.tag = AllegianceTeam.Team1.ToString();
                itemObject.name = "model_" + characterDescription.locName.id;

				itemObject.GetComponent<CharacterManager>().BuildCombinedModel();
				itemObject.GetComponent<AnimationController>().ForceInput("LandingPage", true);
				itemObject.SetActive(true);

				// The entry name becomes the index followed by the localisation id, and OnPush and
				// GetCharacterWargear later search these names by substring.
				itemEntry.name = i + characterDescription.locName.id;

				mc.GetLabel("NAME").text= LocManager.Instance.GetLocString(characterDescription.locName.id);

				// The entry's state is chosen in this order: active character is Current, owned is
				// Use, failing non-empty conditions is Locked, and anything else shows the price.
				if(characterDescription.name.Equals(client.ActiveCharacterName)) {
					SetCharacterPurchaseCurrent(itemEntry, mc);
					PopulateCharacterAttributes(client.ActiveCharacterLevel, characterDescription.name);
				}
				else if (owned){
					SetCharacterPurchaseOwned(itemEntry, mc);
				}
				else if(!characterDescription.conditions.Empty()
					&& !characterDescription.conditions.Evaluate("PurchaseCharacter", Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go, Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go)) {
					mc.GetElement("COST_ICON").SetActive(false);
					mc.GetElement("UNLOCK_PANEL").SetActive(false);
					mc.GetElement("LOCKED_PANEL").SetActive(true);
					UILabel lockLabel = mc.GetElement("LOCKED_LABEL").GetComponent<UILabel>();
					List<string> lockDescriptions = characterDescription.conditions.GetRulesLocDescriptions();
					// The lock descriptions are joined in order with no separator between them.
					lockLabel.text = string.Empty;
					for(int j = 0, count2 = lockDescriptions.Count; j < count2; j++) {
						lockLabel.text += lockDescriptions[j];
					}

					mc.GetElement("SALE").SetActive(false);
				}
				else{
					mc.GetLabel("COST").text = characterDescription.premiumprice.ToString();
					mc.GetElement("COST_ICON").SetActive(true);
					mc.GetElement("LOCKED_PANEL").SetActive(false);
					GameObject unlockPanel = mc.GetElement("UNLOCK_PANEL");
					// Unlock buttons are pointed at this screen, and the sale badge shows only
					// when the character is tagged "sale".
					if(unlockPanel != null) {
						unlockPanel.SetActive(true);
						UIButtonMessage[] buttons = unlockPanel.GetComponentsInChildren<UIButtonMessage
							>();
						for(int j = 0; j < buttons.Length; ++j) {
							buttons[j].target = this.gameObject;
						}
						mc.GetElement("SALE").SetActive(characterDescription.tags.Contains("sale"));
					}
				}
			}

			itemEntry.SetActive(true);
		}

		// Reposition runs once, after every entry has been added, to lay out the grid.
		m_StoreGrid.Reposition();

		return primaryCharacter;
	}

	private void FinishedCentering() {
    }

    /// <summary>
    /// A second call with the same object only clears previouslySelectedCharacter, and the call
    /// after that refreshes the panel again. Level is 1 unless the character is owned, and lastChar
    /// is set only for owned characters.
    /// </summary>
    public void CharacterSelected(GameObject characterObject, Wargear characterDescription)
    {
        if (previouslySelectedCharacter != characterObject)
        {
            iTween.ScaleTo(characterObject, new Vector3(1.0f, 1.0f, 1.0f), 0.1f);
            currentCharacterDescription.text = LocManager.Instance.GetLocString(characterDescription.locDescription.id);
            m_selectedCharacterName = characterDescription.name;

			if(CarnageOnlineManager.Instance.Client.OwnsCharacter(RulesManager.Instance().GetByName<Wargear>(m_selectedCharacterName))) {
				lastChar = m_selectedCharacterName;
			}

			Character charInfo = CarnageOnlineManager.Instance.Client.GetOwnedCharacter(characterDescription.id);
			int level = 1;
			if(charInfo != null) {
				level = charInfo.level;
			}
			
            PopulateCharacterAttributes(level, characterDescription.name);

            previouslySelectedCharacter = characterObject;
        }
        else
        {
            previouslySelectedCharacter = null;
        }
    }

    /// <summary>
    /// The request runs asynchronously. When it succeeds with an active character, session,
    /// fireteam, campaign and codex state are refreshed for the character the client now reports as
    /// active.
    /// </summary>
    public void SwitchCharacter(string charName)
    {
	    CarnageOnlineManager.Instance.Client.PlayerClient.SwitchCharacter(CharacterTypeUtil.GetCharacterType(charName)).WithSuccessHandler(r => {
			if (r.activeCharacter != null)
			{
				if (Singleton<GameManager>.Exists)
				{
					Singleton<GameManager>.Instance.SessionData.currentNode = null;
				}

				Singleton<GameManager>.Instance.SessionData.SwitchInventoryPlayer(CarnageOnlineManager.Instance.Client.ActiveCharacterName);
				CarnageOnlineManager.Instance.Client.FireteamClient.InvalidateCache();

				if (Singleton<CampaignManager>.Exists) {
					Singleton<CampaignManager>.Instance.UpdateCampaignMap();
				}

				if (CodexManager.Instance != null) {
					CodexManager.Instance.UnlockCodex(charName);
				}
			}
		}).Execute();
    }

    /// <summary>
    /// The item is centred first. A plain click, or a click on an owned character, only selects it.
    /// An unowned purchase click buys only if the entry was centred before this click. If its
    /// conditions are empty or pass, it goes straight to PurchaseCharacter; otherwise an
    /// early-unlock popup comes first, and PurchaseCharacter then shows its own confirmation.
    /// </summary>
    private void HandleCharacterItemClicked(object sender, OnCharacterItemClick args) {
	    CenterOn(args.CharacterItem);

	    if (!args.Purchase || CarnageOnlineManager.Instance.Client.OwnsCharacter(args.CharacterDescription)) {
		    CharacterSelected(args.CharacterItem, args.CharacterDescription);
	    }
	    else if(realCenteredObject == args.CharacterItem) {
			if(args.CharacterDescription.conditions.Empty() || args.CharacterDescription.conditions.Evaluate("PurchaseCharacter", Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go, Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go)) {
				PurchaseCharacter(args.CharacterItem, args.CharacterDescription);
			}
			else {
				confirmationCharacter = args.CharacterItem;
				confirmationCharacterDescription = args.CharacterDescription;

				GameLogicFunctions.PurchaseConfirmationCallback cb = PurchaseCharacterPostConfirmation;
				GameLogicFunctions.PushPurchaseConfirmationPopup(GameConst.Currency.Hard, confirmationCharacterDescription.premiumprice, cb, LocManager.Instance.GetLocString("unlockCharacterEarlyConfirmation"), true);
			}
	    }

	    // Recorded after this click's CenterOn, so it serves as the "already centred" test for the
	    // next click.
	    realCenteredObject = centerGrid.centeredObject;
    }

	public void PurchaseCharacterPostConfirmation() {
		PurchaseCharacter(confirmationCharacter, confirmationCharacterDescription);
		confirmationCharacter = null;
		confirmationCharacterDescription = null;
	}

	public void HandlePlayerBarBackButtonClicked() {
		ScreenManager.Instance.PopScreen();
	}

    /// <summary>
    /// Fills the attribute grid with rule descriptions at the given level. The level label replaces
    /// each "$" in the localised wildcard, so "Level $" at level 3 becomes "Level 3".
    /// </summary>
    private void PopulateCharacterAttributes(int level, string characterName)
    {
        Rules.Object description = RulesManager.Instance().GetByName<Rules.Object>(characterName);
        List<string> effectList = description.GetRulesLocDescriptions(Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject, level);

        Utilities.GUIHelper.AddAffixAttributesToGrid(currentAttributeGrid, effectList, itemAttributePrefab);

		string levelWildcard = LocManager.Instance.GetLocString("levelWildcard");
		currentLevelLabel.text = levelWildcard.Replace("$", level.ToString());
    }

	/// <summary>
	/// mc is fetched when the caller did not pass one. The entry's own click handler runs before
	/// the label is set to "Current", all other panels are hidden and the entry is centred.
	/// </summary>
	private void SetCharacterPurchaseCurrent(GameObject itemEntry, ModuleContext mc = null) {
		if(mc == null) {
			mc = itemEntry.GetComponent<ModuleContext>();
		}

		itemEntry.GetComponent<PurchaseCharacter>().OnCharacterItemClicked();

		mc.GetLabel("COST").text = "Current";
		mc.GetElement("COST_ICON").SetActive(false);
		mc.GetElement("UNLOCK_PANEL").SetActive(false);
		mc.GetElement("LOCKED_PANEL").SetActive(false);
		mc.GetElement("SALE").SetActive(false);

		CenterOn(itemEntry);
	}

	/// <summary>
	/// Same as SetCharacterPurchaseCurrent but labels the entry "Use", and it neither clicks nor
	/// centres the entry.
	/// </summary>
	private void SetCharacterPurchaseOwned(GameObject itemEntry, ModuleContext mc = null) {
		if(mc == null) {
			mc = itemEntry.GetComponent<ModuleContext>();
		}

		mc.GetLabel("COST").text = "Use";
		mc.GetElement("COST_ICON").SetActive(false);
		mc.GetElement("UNLOCK_PANEL").SetActive(false);
		mc.GetElement("LOCKED_PANEL").SetActive(false);
		mc.GetElement("SALE").SetActive(false);
	}
}

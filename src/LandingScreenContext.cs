/*
 * Runs the landing screen. On Start it checks that the app is genuine, turns on transitions and
 * front-end audio, starts the landing music status and shows any news. Update measures frame time
 * for 30 frames, then may pick a quality level and reveals the play and social art; it also opens
 * an exit popup on Escape. After login, LocalLoginCallback leads to ReadyToLoad, which either
 * starts the onboarding mission for a new player or moves to the campaign screen.
 */
using TalviNia;
using TalviNia.Analytics;
using Rules;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LandingScreenContext : ScreenContext {
	public GameObject PlayButton;
	public GameObject SkipTutorialButton;
	public GameObject SocialPanel;
	public GameObject loadingBlocker;
	public UILabel loadingLabel;
	public GameObject loadingBarArt;
	public float DelayTime = 10f;

	// performance testing state
	bool testingPerformance = false;
	float averageTime = 0f;
	int numFramerateSamples = 0;
	
	private static Action cql;

	public LandingScreenContext(): base() { }

	/// <summary>
	/// Searches the configured quality names in order and applies the first exact match; an unknown
	/// name leaves the level unchanged, and a level that is already current is not set again.
	/// </summary>
	private void SetQualityByName( string name ) {
		for (int i = 0; i < QualitySettings.names.Length; i++ ) {
			if(QualitySettings.names[i] == name) {
				if(QualitySettings.GetQualityLevel() != i) {
					QualitySettings.SetQualityLevel(i);
				}
				break;
			}
		}
	}

	private void SetupDefaultQualitySettings()
	{
		float n_averageMs = averageTime*1000.0f;
		string n_settingsStr = string.Format("Average frame time is : {0:0.00} using quality setting: {1} ", n_averageMs, QualitySettings.GetQualityLevel());

		// averageTime is in seconds, so 0.04 becomes 40 ms, which is above 35 ms (about 28.6 fps)
		// and selects the faster setting.
		if (n_averageMs > 35.0f) {
			SetQualityByName("Fastest");
		}
		else {
			SetQualityByName("Beautiful");
		}

		PlayerPrefs.Save();
	}
	
	public override void Start() {

		if (SkipTutorialButton != null)
		{
			SkipTutorialButton.SetActive(false);
		}

		StartCoroutine( PreloadGameAssets() );

		CheckClientVersion();
		VerifyGamePurchased();

		// if we have chosen to test performance, do it here
		int n_currQuality = QualitySettings.GetQualityLevel();
		string n_currQualityName = QualitySettings.names[n_currQuality];
		if (n_currQualityName.Equals("Testing")) {
			testingPerformance = true;
		}
		GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>().TransitionsEnabled = true;
		SocialPanel.SetActive(false);

		// Activate the audio controller gameobject for Front End
		Audio.AudioManager.Instance.InstantiateAudioControllerPrefab( "AudioController_FE", "Prefabs/" );
		// Update the volume so it persisted whatever it was in the settings
		if (GameManager.Exists && GameManager.Instance.SavedData != null) {
			GameManager.Instance.SavedData.settingsData.UpdateAudioControllerVolume();
		}

		// The landing status and music are set up only after the base start, and only when a rules
		// handle and the "LandingScreen" status both exist.
		base.Start();
		// Start the music for the front end
		if( m_rulesHandle != null )
		{
			Status status = RulesManager.Instance().GetByName<Status>( "LandingScreen", false );
			if (status != null)
			{
				m_rulesHandle.RulesMixin.AddStatus(status, gameObject, gameObject, -1);
				if(Audio.AudioManager.Instance != null)
				{
					m_rulesHandle.FireEvent("play_landing_screen_music", SingletonMonoBehaviour<AudioController>.Instance.gameObject);
					Audio.AudioManager.Instance.PlayMusicPlaylist();
				}
			}
		}

		numFramerateSamples = 0;
		averageTime = 0.0f;

		AccountScreen.useFacebook = !(AndroidDeviceInfo.IsTVDeviceWithAndroidOS());

		DisplayNews();
	}
	
	public static bool IsValidVersionDate()
	{
		var valid = true;
		return valid;
	}

	private void CheckClientVersion() { }

	private void VerifyGamePurchased()
	{
		// When the platform cannot run a genuine check, the app is treated as genuine.
		var appGenuine = !Application.genuineCheckAvailable || Application.genuine;

		if (!appGenuine)
		{
			// app not properly purchased, quit game
			ScreenManager.Instance.PushScreen<AppNotPurchasedPopup>();
		}
	}

	IEnumerator PreloadGameAssets() { yield return true; }

	void Update() {
		//Lets find out how we run on this system for performance settings
		if ( averageTime != 0f ) {
			// Each frame halves the weight of older samples: an average of 0.02 s followed by a
			// 0.04 s frame becomes 0.03 s. The zero check seeds the average with the first frame.
			averageTime = ( Time.deltaTime + averageTime ) * 0.5f;
		}else{
			averageTime = Time.deltaTime;
		}

		numFramerateSamples++;

		// The counter keeps growing, so this block runs only once, on the 30th frame after Start
		// resets it.
		if( numFramerateSamples == 30 ) {
			//optimize graphic quality
			if (testingPerformance) {
				SetupDefaultQualitySettings();	
			}
			//Update the splash
			UpdateArtState();
		}

		//Has the back button been pressed?
		if( Input.GetKeyDown( KeyCode.Escape ) && ScreenManager.Instance.ScreenCount() == 1  ) {
			ScreenManager.Instance.PushScreen<ExitGamePopup>();
		}
	}

	public void UpdateArtState() {
		SocialPanel.SetActive(true);
		PlayButton.SetActive(true);
	}

	public void HideArt() {
		PlayButton.SetActive(false);
	}

	public void LocalLoginCallback() {
		FriendsList.Create();
		FriendsList.Instance.Initialize();
		DontDestroyOnLoad(FriendsList.Instance);

		PlayerData data = GameManager.Instance.SavedData.PersistentPlayerData;
		
		// New players first send a start request that carries the login's user meta. ReadyToLoad
		// then runs from the success handler, and the return keeps it from also running below.
		if(CarnageOnlineManager.Instance.Client.IsNewPlayer)
		{
			HideArt();
			
			carnage.common.services.players.StartGameNewPlayerRequest startGameNewPlayerRequest = new carnage.common.services.players.StartGameNewPlayerRequest()
			{
				updateMe = new online.common.services.accounts.UpdateMeRequest()
				{
					// We don't intend to be changing the meta for any magic tricks, we just want to send revertMeta
					// signal to the server on new users.
					meta = GameAccountManager.Instance.AccountsClient.loginResponse.user.meta
				}
			};

			LucyRequestDispatcher.Instance.Call(
				CarnageOnlineManager.Instance.Client.PlayerClient.StartGameNewPlayer(startGameNewPlayerRequest)
					.WithSuccessHandler((resp) =>
					{
						if(resp.recoverAccount != null)
						{
							GameManager.Instance.SavedData.OnlineManagerInitialize();
						}
						ReadyToLoad(null, 0);	
					}),
				"lucyDiedInAFireMessage", "lucyDiedInAFireTitle", false);
		
			return;
		}
		
		HideArt();
		ReadyToLoad(null, 0);
	}
	
	public void OptionsButtonCallback(GameObject go) {}

	void ReadyToLoad( object response, int error ) {
		UpdateArtState();

		if (LeanplumManager.Instance.initialized)
		{
			ILeanplumVariable variable = LeanplumManager.Instance.GetVariable("StartFTUEWithGameplay");
			if (variable != null )
			{
				// Valid Value for Leanplum
				GameManager.Instance.m_debug.skipTutorial = !variable.valueString.Equals("true");
			}
		}

		if (CarnageOnlineManager.Instance.Client.IsNewPlayer && !GameManager.Instance.m_debug.skipTutorial)
		{
			// load FTUE mission
			GameTuningData gameTuningData = GameTuningData.Get();
			
			// Onboarding nodes are a comma-separated list, and only the first is started here. For
			// example, with an onboarding total of 3, SkipCampaignMapNum becomes 2.
			string[] onboardNodes = gameTuningData.onboardTuningData.onboardingLevelNodes.Split(',');
			GameManager.Instance.SessionData.SkipCampaignMapNum = gameTuningData.onboardTuningData.onboardingLevelTotal - 1;
			// set this as the visited campaign map, to keep map in sync with level
			GameManager.Instance.SessionData.leftCampaignToPlayGame = true;

			Node node = RulesManager.Instance ().GetByName<Node> (onboardNodes [0] , true);

			GameModeManager.Instance.SetCurrentModeByNode(node);
			GameManager.Instance.SessionData.currentNodeID = node.id;

			GameManager.Instance.SessionData.SetFocusMapNode(
				CarnageOnlineManager.Instance.Client.ActiveCharacterName, 0, node);

			GameModeManager.Instance.StartGameSession( node );
			CarnageLeanplum.LevelStarted();
		}
		else
		{
			GameManager.Instance.TransitionScene( "campaign_screen", false );
		}
	}

	private void OpenOptions() {
		PopupDesc popup = RulesManager.Instance().GetByName<PopupDesc>( "frontEndOptions", true );
		popup.Execute( null );
	}
	
	public void SkipTutorialButtonClicked()
	{
	}
	
	public void SocialButtonClicked() 
	{
		AccountScreen.useFacebook = !(AndroidDeviceInfo.IsTVDeviceWithAndroidOS());

		// Logged-in players go to the account screen if already linked with the wrapper, and to
		// its login screen if not. Otherwise a dialog reports the connection error, and its OK
		// button pops it.
		if ( GameAccountManager.Instance.IsLoggedIn() ) 
		{
			if(CarnageOnlineManager.Instance.IsLinkedWithWrapper())
			{
				BentoSocialUI.PushScreenIfNotOnTop<AccountScreen>();
			}
			else
			{
				BentoSocialUI.PushScreenIfNotOnTop<SocialWrapperLoginScreen>();
			}
		}else{
			//push a dialog that we are not connected
			ScreenManager.Instance.PushScreen<UIDialogScreen>()
				.Setup( LocManager.Instance.GetLocString("connectionError_id"),
						LocManager.Instance.GetLocString("connectionErrorDescription_id"),
						
						new UIDialogScreen.ButtonParams( LocManager.Instance.GetLocString("BS_Ok"),
						                                 UIDialogScreen.OK_COLOR, 
						                                 delegate() { ScreenManager.Instance.PopScreen();}
						                               )
					  );
		}	
	}

	public void OptionsButtonClicked() {
		ScreenManager.Instance.PushScreen<OptionsPopup>();
	}

	public void DisplayNews() 
	{
		NewsData newsData = GameTuningData.Get().newsData;
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		for (int i = 0, count = newsData.news.Count; i < count; i++ )
		{
			var newsItem = newsData.news[i];
			// Each news item's conditions are evaluated with the inventory player object as both
			// arguments; each item that passes adds its localized title and body as two lines.
			if (newsItem.conditions.Evaluate("news", GameManager.Instance.SessionData.InventoryPlayerObject.go, 
											 GameManager.Instance.SessionData.InventoryPlayerObject.go))
			{
				// should we display it
				if (!newsItem.showOnce)
				{
					// can display it everytime
					stringBuilder.AppendLine(LocManager.Instance.GetLocString(newsItem.title.id));
					stringBuilder.AppendLine(LocManager.Instance.GetLocString(newsItem.body.id));
				}
				else
				{
					// only show once, so check if it has been displayed yet
					if (!PlayerPrefs.HasKey("News_" + newsItem.name))
					{
						PlayerPrefs.SetInt("News_" + newsItem.name, 1);
						stringBuilder.AppendLine(LocManager.Instance.GetLocString(newsItem.title.id));
						stringBuilder.AppendLine(LocManager.Instance.GetLocString(newsItem.body.id));
					}
				}
			}
		}
		
		PlayerPrefs.Save();

		// The news popup opens only when at least one item added text.
		if (stringBuilder.Length > 0)
		{
			// display the newsData
			var popup = newsData.popup;
			string v_str = stringBuilder.ToString();
			popup.Execute(null, v_str);
		}
	}

}

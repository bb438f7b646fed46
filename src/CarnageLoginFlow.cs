/*
 * Runs the startup login: a server health check, then a login whose outcome sets the flag that
 * Ready reports. Failures push a dialog, and its retry button pops it and starts again from the
 * health check. Both login handlers are subscribed just before Login and both are removed on
 * either outcome, so each retry adds exactly one pair.
 */
using online.common.services;
using UnityEngine;
using TalviNia;
using System;

public class CarnageLoginFlow : Singleton<CarnageLoginFlow>{
	bool loginSuccess;
	private static Action requestContinuation;

	public void InitiatiateLoginProcess()
	{
		CarnageOnlineManager.Instance.CheckServerHealth(HealthCheckSuccess, HealthCheckFailed);
	}

	public bool Ready()
	{
		return this.loginSuccess;
	}

	private void HealthCheckSuccess()
	{
		CarnageOnlineManager.Instance.onLogin += HandleOnLoginSucceeded;
		PlayerData lastPlayerData = GameManager.Instance.SavedData.PersistentPlayerData;
		bool playerSocialData = !string.IsNullOrEmpty(lastPlayerData.socialID);
		CarnageOnlineManager.Instance.onLoginFailed += HandleOnLoginFailed;
		
		CarnageOnlineManager.Instance.Login(null, null);
	}

	private void HealthCheckFailed(string error)
	{
		// The reason is matched against the enum's name as text. Only the upgrade case sends the
		// player to the app page instead of offering a retry.
		if(error.Equals(online.common.services.healthcheck.ClientSupport.NeedsUpgrade.ToString()))
		{
			UIScreen screen = ScreenManager.Instance.PushScreen<UIDialogScreen>(null);
			((UIDialogScreen)screen).Setup(
				LocManager.Instance.GetLocString("CLF_version_error_title"),
				LocManager.Instance.GetLocString("CLF_version_error_description"),
				new UIDialogScreen.ButtonParams(LocManager.Instance.GetLocString("BS_Ok" ), Color.white, Utilities.GameLogicHelpers.GoToAppPage));
		}
		else
		{
			UIScreen screen = ScreenManager.Instance.PushScreen<UIDialogScreen>(null);
			((UIDialogScreen)screen).Setup(
				LocManager.Instance.GetLocString("CLF_server_error_title"),
				LocManager.Instance.GetLocString("CLF_server_error_description"),
				new UIDialogScreen.ButtonParams(LocManager.Instance.GetLocString("retry_id"), Color.white, OnRetry));
		}
	}

	private void HandleOnLoginSucceeded(string result, bool fromSwitchUser)
	{
		GameManager.Instance.SavedData.Initialize();

		CarnageOnlineManager.Instance.onLogin -= HandleOnLoginSucceeded;
		CarnageOnlineManager.Instance.onLoginFailed -= HandleOnLoginFailed;

		loginSuccess = true;
	}

	private void HandleOnLoginFailed(online.common.ApplicationCode appCode)
	{
		CarnageOnlineManager.Instance.onLoginFailed -= HandleOnLoginFailed;
		CarnageOnlineManager.Instance.onLogin -= HandleOnLoginSucceeded;

		// Codes above 1000 also discard the stored account secret from PlayerPrefs before the
		// retry dialog.
		if((int)appCode > 1000)
		{
			PlayerPrefs.DeleteKey(GameAccountManager.ACCOUNT_SECRET_KEY);
		}

		UIScreen screen = ScreenManager.Instance.PushScreen<UIDialogScreen>(null);
		
		((UIDialogScreen)screen).Setup(
			LocManager.Instance.GetLocString("CLF_server_error_title"),
			LocManager.Instance.GetLocString("CLF_server_error_description"), 
			new UIDialogScreen.ButtonParams(LocManager.Instance.GetLocString("retry_id"), Color.white, OnRetry));
	}

	void OnRetry()
	{
		// Pops first so the dialog from the failed attempt is gone before a new one may be pushed.
		ScreenManager.Instance.PopScreen();
		this.InitiatiateLoginProcess();
	}
}

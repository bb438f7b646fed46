using System;
using System.Collections.Generic;
using UnityEngine;
using online.client.bootstrap;
using online.client.services.accounts;
using online.client.services.cms.imagelib;
using online.client.services.healthcheck;
using online.client.services.invitation;
using online.client.services.leaderboards;
using online.client.services.relation;
using online.client.services.social;
using online.common;
using online.common.services.accounts;
using online.common.services.healthcheck;
using online.common.services.social;

/// <summary>
/// The game's account on the server, as one component: checks the server's health, logs in with
/// the device account stored in PlayerPrefs (or creates one), and tells listeners through onLogin,
/// onLoginSuccess and onLoginFailed. A subclass names the server and builds the clients.
/// </summary>
public abstract class GameAccountManager : MonoBehaviour
{
    public const string ACCOUNT_SECRET_KEY = "GameAccountManager.AccountSecret";
    const string USER_ID_KEY = "GameAccountManager.UserId";

    public static GameAccountManager Instance { get; private set; }

    public static bool Exists
    {
        get { return Instance != null; }
    }

    public IAccountsClient AccountsClient { get; private set; }
    public IHealthCheckClient HealthCheckClient { get; private set; }
    public ISocialClient SocialClient { get; private set; }
    public IRelationClient RelationClient { get; private set; }
    public IInvitationClient InvitationClient { get; private set; }
    public IGiftingController GiftingController { get; private set; }
    public IImageLibClient ImageLibClient { get; private set; }
    public ILeaderboardsClient LeaderboardsClient { get; private set; }

    /// <summary>
    /// The user's friends on the linked social wrapper who play the game.
    /// </summary>
    public List<ExternalIdentityDTO> FriendsList = new List<ExternalIdentityDTO>();

    public bool bBentoSocialInitalized;
    public int WrapperFriendsToRetrieve;

    /// <summary>
    /// A login succeeded: the user id, and whether it is another user than the one logged in
    /// before.
    /// </summary>
    public Action<string, bool> onLogin;
    public Action<LoginResponse> onLoginSuccess;
    public Action<ApplicationCode> onLoginFailed;
    public Action onClientReportFriendsSuccess;

    string lastLoginUserId;

    public string ThisClientVersion
    {
        get { return ((int)DataObjectVersions.MasterLocalClientVersion).ToString(); }
    }

    /// <summary>
    /// The user id of the device account, or null when the device has none.
    /// </summary>
    public string StoredUserId
    {
        get { return PlayerPrefs.HasKey(USER_ID_KEY) ? PlayerPrefs.GetString(USER_ID_KEY) : null; }
    }

    public string LoginUserId
    {
        get { return IsLoggedIn() ? AccountsClient.loginResponse.user.id : null; }
    }

    protected virtual void Awake()
    {
        Instance = this;
    }

    protected virtual void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public abstract void Initialize();

    public abstract string GetServerUrl();

    protected abstract void OnCheckHealthSucceeded(HealthCheckResponse resp);

    protected abstract bool OnCheckHealthFailure(IRequestInfo failedRequest, int reason, string description, Action<ApplicationCode> onFailure);

    /// <summary>
    /// Clears the local game state and starts over from the login.
    /// </summary>
    protected abstract void ReinitializeGame();

    protected void Initialize(IAccountsClient accountsClient, IHealthCheckClient healthCheckClient, ISocialClient socialClient,
        IRelationClient relationClient, IInvitationClient invitationClient, IGiftingController giftingController,
        IImageLibClient imageLibClient, ILeaderboardsClient leaderboardsClient)
    {
        AccountsClient = accountsClient;
        HealthCheckClient = healthCheckClient;
        SocialClient = socialClient;
        RelationClient = relationClient;
        InvitationClient = invitationClient;
        GiftingController = giftingController;
        ImageLibClient = imageLibClient;
        LeaderboardsClient = leaderboardsClient;
    }

    public void ServerHealthCheck()
    {
        HealthCheckClient.CheckServerHealth(ClientTypes.ForThisBuild, ThisClientVersion, StoredUserId)
            .WithSuccessHandler(OnCheckHealthSucceeded)
            .WithFailureHandler((failedRequest, reason, description) => OnCheckHealthFailure(failedRequest, reason, description, null))
            .Execute();
    }

    public bool IsLoggedIn()
    {
        return AccountsClient != null && AccountsClient.loginResponse != null;
    }

    public bool IsLinkedWithWrapper()
    {
        return IsLoggedIn() && AccountsClient.externalIdentities != null && AccountsClient.externalIdentities.Length > 0;
    }

    /// <summary>
    /// Logs in as the given user, or with null as the device account, which is created when the
    /// device has none. The device account is stored on success.
    /// </summary>
    public void Login(string userId, string accountSecret)
    {
        if (userId == null)
        {
            userId = StoredUserId;
            accountSecret = PlayerPrefs.GetString(ACCOUNT_SECRET_KEY);
        }
        IServiceRequest<LoginResponse> request = string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(accountSecret)
            ? AccountsClient.CreateUser()
            : AccountsClient.Login(userId, accountSecret);
        request
            .WithSuccessHandler(OnLoginResponse)
            .WithFailureHandler((failedRequest, reason, description) =>
            {
                LoginFailed((ApplicationCode)reason);
                return true;
            })
            .Execute();
    }

    void OnLoginResponse(LoginResponse resp)
    {
        if (resp.result != LoginResponse.Result.Success)
        {
            LoginFailed(resp.result == LoginResponse.Result.FailureInvalidAccountSecret ? ApplicationCode.AccountsInvalidAccountSecret : ApplicationCode.AccountsInvalidLogin);
            return;
        }
        PlayerPrefs.SetString(USER_ID_KEY, resp.user.id);
        PlayerPrefs.SetString(ACCOUNT_SECRET_KEY, AccountsClient.accountSecret);
        PlayerPrefs.Save();
        bool switched = lastLoginUserId != null && lastLoginUserId != resp.user.id;
        lastLoginUserId = resp.user.id;
        if (onLoginSuccess != null)
        {
            onLoginSuccess(resp);
        }
        if (onLogin != null)
        {
            onLogin(resp.user.id, switched);
        }
    }

    void LoginFailed(ApplicationCode code)
    {
        if (onLoginFailed != null)
        {
            onLoginFailed(code);
        }
    }

    /// <summary>
    /// Forgets the device account and starts over, so the next login makes a new user.
    /// </summary>
    public void ResetUser()
    {
        PlayerPrefs.DeleteKey(USER_ID_KEY);
        PlayerPrefs.DeleteKey(ACCOUNT_SECRET_KEY);
        PlayerPrefs.Save();
        ReinitializeGame();
    }

    /// <summary>
    /// Social start: no social wrapper SDK runs in this build, so there are no wrapper friends to
    /// look up and social is ready at once.
    /// </summary>
    public void HandleBentoSocial()
    {
        WrapperFriendsToRetrieve = 0;
        bBentoSocialInitalized = true;
    }
}

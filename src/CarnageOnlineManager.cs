/*
 * Builds the game's online clients and drives the online part of startup, as a Unity component
 * that acts as the account-manager singleton. Initialize wires a RequestFactory into the game
 * client and the base account manager, then hooks SetUser to login and LoadFriendImages to friend
 * reports. CheckServerHealth stores the caller's callbacks, which the health-check overrides later
 * call after recording the server time offset and version numbers. After login, SetUser fills in
 * default profile metadata and asks for the player's photo. BentoFeaturesLoginFlow then runs as a
 * coroutine that waits on social setup, the store and image loading in turn, while downloaded
 * photos are shared through cachedPhotos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using online.common;
using online.client.bootstrap;
using online.common.services.accounts;
using online.client.services.itemtx;
using online.common.services.healthcheck;
using online.client.services.accounts;
using online.client.services.healthcheck;
using carnage.client;
using GARLETOR;
using System.Collections.Concurrent;
using System;
using carnage.common.services.players;
using online.common.services.social;
using online.client.services.gifting;
using online.client.services.leaderboards;
using TalviNia.Gifting;
using TalviNia.Store;
using online.common.services.iap;
using online.client.services.iap;
using Unibill.Impl;
using online.common.services.eventschedule;
using TalviNia;
using Rules;
using TalviNia.Analytics;

public class CarnageOnlineManager : GameAccountManager
{
    /// <summary>
    /// Assigned only when Initialize creates the UnityHttpProvider singleton, and then handed to
    /// the RequestFactory.
    /// </summary>
    UnityHttpProvider unityHttpProvider;
    /// <summary>
    /// Marks that the login profile metadata differs from its earlier state;
    /// UpdateLocalUserMetaData sets it from a before/after comparison and SetUser forces it to true
    /// after adding defaults.
    /// </summary>
    public bool UserIsDirty = false;
    /// <summary>
    /// Starts as a no-op so that a health result arriving before CheckServerHealth has stored real
    /// callbacks does nothing.
    /// </summary>
    private Action OnHealthSuccess = ()=> { /* Do Nothing */};
    public Action<string> OnHealthFailed = (a) => { /* Do Nothing */ };
    /// <summary>
    /// True from the moment SetUser requests the player's own photo until SetUserImages runs; any
    /// image response clears it, including one for friend photos.
    /// </summary>
    public bool localUserProfileloading = false;
    public Action OnUserDataUpdated = () => { /* Do Nothing */ };

    /// <summary>
    /// Maps a user id to its decoded photo. Only SetUserImages fills it, and an id already present
    /// is never replaced.
    /// </summary>
    public Dictionary<string, Texture2D> cachedPhotos = new Dictionary<string, Texture2D>();

    public new carnage.client.CarnageClient Client { get; private set; }
    public RequestFactory reqFactory { get; private set; }
    /// <summary>
    /// Local UTC minus server UTC, in seconds: a local clock at 12:00:10 against a server at
    /// 12:00:00 gives 10, and a local clock behind the server gives a negative value.
    /// </summary>
    public double serverTimeDiff { get; private set; }
    public uint ServerLoginTimeVersion { get; private set; }
    public uint DataBundleVersion { get; private set; }
    public uint AssetBundleVersion { get; private set; }

    /// <summary>
    /// Casts the base singleton, so it assumes the registered account manager is this subclass.
    /// </summary>
    public new static CarnageOnlineManager Instance{
        get { return (CarnageOnlineManager)GameAccountManager.Instance; }
    }

    /// <summary>
    /// Returns null instead of a second instance when an account manager already exists; otherwise
    /// the new GameObject's component becomes the instance.
    /// </summary>
    public new static CarnageOnlineManager Create()
    {
        if (!GameAccountManager.Exists)
        {
            GameObject go = new GameObject("GameAccount/CarnageOnlineManager");
            CarnageOnlineManager comp = go.AddComponent<CarnageOnlineManager>();

            return comp;
        }
        return null;
    }

    /// <summary>
    /// Initialize singletons that the genera libraries make use of.
    /// </summary>
    public override void Initialize()
    {
        // The WWW helper is created and kept across scene loads before any request object is
        // built.
        Singleton<WWWCallHelper>.Create();
        Singleton<WWWCallHelper>.Instance.Initialize();
        DontDestroyOnLoad(Singleton<WWWCallHelper>.Instance);

        // The HTTP provider is created only once; later calls reuse the existing singleton.
        if (!Singleton<UnityHttpProvider>.Exists)
        {
            Singleton<UnityHttpProvider>.Create();
            unityHttpProvider = Singleton<UnityHttpProvider>.Instance;
            DontDestroyOnLoad(unityHttpProvider);
        }

        // Every service client shares this factory, which carries the device id, client type,
        // version, server URL, HTTP provider and logger.
        reqFactory = new RequestFactory(
            SystemInfo.deviceUniqueIdentifier,
            ClientTypes.ForThisBuild,
            ThisClientVersion,
            GetServerUrl(),
            unityHttpProvider,
            new UnityHttpLogger(),
            online.client.bootstrap.UseHttps.Url);

        // The game client is built first because the gifting controller and the base Initialize
        // below take its sub-clients.
        Client = new CarnageClient(reqFactory);

        GiftingController giftingController = new GiftingController(reqFactory, Client.ItemTxClient);
        
        //ImageLib
        online.client.services.cms.imagelib.ImageLibClient imageLib = new online.client.services.cms.imagelib.ImageLibClient(
            reqFactory,
            new online.client.services.cms.imagelib.GARLETORFixedSizeAtlasBuilderFactory(gameObject)
        );

        //Set reference to the Accounts instance
        Initialize(
            Client.AccountsClient,
            Client.HealthcheckClient,
            Client.SocialClient, 
            Client.RelationClient, 
            Client.InvitationClient, 
            giftingController, 
            imageLib,
            Client.LeaderboardsClient
        );

        // From here on each login runs SetUser, and each successful friends report runs
        // LoadFriendImages.
        onLogin += SetUser;
        onClientReportFriendsSuccess += LoadFriendImages;
    }

    /// <summary>
    /// Later calls replace the stored callbacks, so only the most recent pair receives the next
    /// health result.
    /// </summary>
    public void CheckServerHealth(Action onHealthSuccess, Action<string> onHealthFailed)
    {
        this.OnHealthSuccess = onHealthSuccess;
        this.OnHealthFailed = onHealthFailed;

        this.ServerHealthCheck();
    }

    protected override void OnCheckHealthSucceeded(online.common.services.healthcheck.HealthCheckResponse resp)
    {
        // Both offsets use the same formula; the item-transaction client keeps a float copy, and
        // this manager keeps the double.
        Client.ItemTxClient.serverTimeDiff = (float)(DateTime.UtcNow - resp.serverTime).TotalSeconds;
        this.serverTimeDiff = (DateTime.UtcNow - resp.serverTime).TotalSeconds;
        // The server build number, data bundle version and asset bundle version from the response
        // are kept as unsigned values for later comparison.
        this.ServerLoginTimeVersion = (uint)resp.serverBuildNumber;
        Debug.Log("CarnageOnlineManager::OnCheckHealthSucceeded Server buildCL# " + ServerLoginTimeVersion);
        this.DataBundleVersion = (uint)resp.dataBundleVersion;
        Debug.Log("CarnageOnlineManager::OnCheckHealthSucceeded Server buildCL# " + ServerLoginTimeVersion);
        this.AssetBundleVersion = (uint)resp.assetBundleVersion;
        Debug.Log("CarnageOnlineManager::OnCheckHealthSucceeded Server buildCL# " + ServerLoginTimeVersion);
        
        // Enum.Parse throws if the server sends a support value that is not a ClientSupport
        // member.
        ClientSupport support = (ClientSupport)Enum.Parse(typeof(ClientSupport), resp.clientSupport);
        Debug.Log("CarnageOnlineManager::OnCheckHealthSucceeded support=" + support);
        // Ok calls the success callback, and the three error values pass their enum name to the
        // failure callback. Any other member calls neither callback.
        switch (support)
        {
            case ClientSupport.Ok:
                {
                    this.OnHealthSuccess();
                }
                break;
            case ClientSupport.ErrorClientTypeNotSupported:
                {
                    this.OnHealthFailed(ClientSupport.ErrorClientTypeNotSupported.ToString());
                }
                break;
            case ClientSupport.ErrorClientTypeUnrecognized:
                {
                    this.OnHealthFailed(ClientSupport.ErrorClientTypeUnrecognized.ToString());
                }
                break;
            case ClientSupport.NeedsUpgrade:
                {
                    this.OnHealthFailed(ClientSupport.NeedsUpgrade.ToString());
                }
                break;
        }
    }

    protected override bool OnCheckHealthFailure(IRequestInfo failedRequest, int reason, string description, Action<ApplicationCode> onFailure)
    {
        // The numeric failure reason becomes an application code, and its name goes to
        // OnHealthFailed; the onFailure argument is not called here.
        var appCode = reason.ToApplicationCode();

        Debug.Log("CarnageOnlineManager::OnHealthFailed appCode=" + appCode);
        this.OnHealthFailed(appCode.ToString());

        return true;
    }

    void LoadFriendImages()
    {

        // Collects ids of friends whose photo is not cached yet and asks for their pictures.
        List<string> photosToLoad = new List<string>();
        // Only friends whose user id is not in cachedPhotos are requested, so photos already
        // downloaded are not fetched again.
        for(int i = 0; i < FriendsList.Count; i++)
        {
            if (!cachedPhotos.ContainsKey(FriendsList[i].userInfo.id))
            {
                photosToLoad.Add(FriendsList[i].userInfo.id);
            }
        }
        // The request is sent even when every photo is cached and the id array is empty.
        AccountsClient.DownloadImage(photosToLoad.ToArray()).WithSuccessHandler(SetUserImages).Execute();
    }


    /// <summary>
    /// If ServerHealthCheck needs to be perform before essential game components, the URL for the server is needed
    /// before initialize is called for this class.
    /// </summary>
    public override string GetServerUrl()
    {
        Debug.Log("GetServerUrl =" + EnvironmentTypes.ForThisBuild);
        // A non-empty GAME_SERVER_URL environment variable takes priority over the build's
        // environment type. Without it, prod builds use the prod URL and every other environment
        // uses the dev URL.
        string serverUrl = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (!string.IsNullOrEmpty(serverUrl))
        {
            return serverUrl;
        }
        if (EnvironmentTypes.ForThisBuild == EnvironmentType.Prod)
        {
            return "http://prodchamps.gameserver.example/";
        }

        return "http://devchamps.gameserver.example/";
    }

    protected override void ReinitializeGame()
    {
        // Only files directly inside the persistent data folder are deleted; subfolders and their
        // contents stay.
        string[] files = System.IO.Directory.GetFiles(Application.persistentDataPath);

        foreach (string f in files)
        {
            System.IO.File.Delete(f);
        }
        // The login process restarts only after the local files are gone.
        Singleton<CarnageLoginFlow>.Instance.InitiatiateLoginProcess();
    }

    public void DeleteLocalData()
    {
        // Clears every PlayerPrefs key and then flushes the persistence manager's cache.
        PlayerPrefs.DeleteAll();
        PersistenceManager.Instance.FlushCache();
    }
    
    /// <summary>
    /// When a user has authenticated their account on a device that's not recognized as theirs within the context
    /// of the game. This will invoke a number of cleanup methods and call other classes within the game to refresh cache gamestate.
    /// </summary>
    public void SetUser(string id, bool isLoginFromUserSwitch)
    {
        // The photo request uses the id from the stored login response rather than the id
        // argument.
        string[] neededUserProfileIds = { AccountsClient.loginResponse.user.id };

        localUserProfileloading = true;
        AccountsClient.DownloadImage(neededUserProfileIds).WithSuccessHandler(SetUserImages).Execute();

        // Metadata that is null, or that has exactly one entry, gets the six defaults: campaign
        // level 0, level 1, the account email, highest character level 1, a default companion name
        // and companion level 1. Metadata with any other count is left to the caller.
        if (AccountsClient.loginResponse.user.meta == null)
        {
            AccountsClient.loginResponse.user.meta = new Dictionary<string, string>();
            AccountsClient.loginResponse.user.meta.Add("CampaignLevel", "0");
            AccountsClient.loginResponse.user.meta.Add("Level", "1");
            AccountsClient.loginResponse.user.meta.Add("email", GameAccountManager.Instance.AccountsClient.loginResponse.user.email);
            AccountsClient.loginResponse.user.meta.Add("HighestCharacterLevel", "1");
            AccountsClient.loginResponse.user.meta.Add("CompanionName", "smCompanionRanged1");
            AccountsClient.loginResponse.user.meta.Add("CompanionLevel", "1");

            // UpdateLocalUserMetaData parses the level keys added just above, so it has to run
            // after them.
            UpdateLocalUserMetaData();
            // Set after the update call on purpose: its snapshot is taken after the defaults were
            // added, so its comparison would miss them.
            UserIsDirty = true;
        }
        else if (AccountsClient.loginResponse.user.meta.Count == 1)
        {
            AccountsClient.loginResponse.user.meta.Add("CampaignLevel", "0");
            AccountsClient.loginResponse.user.meta.Add("Level", "1");
            AccountsClient.loginResponse.user.meta.Add("email", GameAccountManager.Instance.AccountsClient.loginResponse.user.email);
            AccountsClient.loginResponse.user.meta.Add("HighestCharacterLevel", "1");
            AccountsClient.loginResponse.user.meta.Add("CompanionName", "smCompanionRanged1");
            AccountsClient.loginResponse.user.meta.Add("CompanionLevel", "1");

            UpdateLocalUserMetaData();
            UserIsDirty = true;
        }

        // Save data is switched only when the login came from a user switch.
        if (isLoginFromUserSwitch)
        {
            UserSwitched(id);
        }
    }

    public void UpdateLocalUserMetaData()
    {
        // The metadata is serialized before any change, and that snapshot is compared with the
        // final state to decide UserIsDirty.
        string previousUserMeta = JsonFx.Json.JsonWriter.Serialize(AccountsClient.loginResponse.user.meta);

        int minLevel = 1;
        // int.Parse requires HighestCharacterLevel, CompanionLevel and Level to be present and
        // numeric. Any value below 1 is raised to 1, so "0" or "-3" is written back as "1", while
        // "5" is left as it is.
        int highestClassLevel = int.Parse(AccountsClient.loginResponse.user.meta["HighestCharacterLevel"]);
        if (highestClassLevel < minLevel)
        {
            if (highestClassLevel <= 0)
                highestClassLevel = minLevel;
            else
                highestClassLevel += minLevel;

            AccountsClient.loginResponse.user.meta["HighestCharacterLevel"] = highestClassLevel.ToString();
        }

        int comLevel = int.Parse(AccountsClient.loginResponse.user.meta["CompanionLevel"]);
        if (comLevel < minLevel)
        {
            if (comLevel <= 0)
                comLevel = minLevel;
            else
                comLevel += minLevel;

            AccountsClient.loginResponse.user.meta["CompanionLevel"] = comLevel.ToString();
        }

        int level = int.Parse(AccountsClient.loginResponse.user.meta["Level"]);
        if (level < minLevel)
        {
            if (level <= 0)
                level = minLevel;
            else
                level += minLevel;

            AccountsClient.loginResponse.user.meta["Level"] = level.ToString();
        }

        bool shouldUpdateTime = true;
        // LastActive is written when it is missing or more than 60 minutes old in local time. A
        // stamp from 30 minutes ago is kept, and one from 61 minutes ago is replaced.
        if (AccountsClient.loginResponse.user.meta.ContainsKey("LastActive"))
        {
            // The stamp is written with DateTime.ToString and read back with Convert.ToDateTime,
            // so both depend on the current culture's date format.
            DateTime ts = Convert.ToDateTime(AccountsClient.loginResponse.user.meta["LastActive"]);
            shouldUpdateTime = (DateTime.Now - ts).TotalMinutes > 60;
        }

        if (shouldUpdateTime)
        {
            AccountsClient.loginResponse.user.meta["LastActive"] = DateTime.Now.ToString();
        }

        // The active character's PvP standing, which a friend's battle list reads, once the
        // session has it.
        if (Singleton<PvPManager>.Exists && Singleton<PvPManager>.Instance.HasStats)
        {
            // These six keys are written only once a PvPManager exists and reports stats;
            // otherwise any earlier values stay in the metadata.
            PvPManager pvp = Singleton<PvPManager>.Instance;
            string characterName = Client.ActiveCharacterName;
            AccountsClient.loginResponse.user.meta["victoryPoints"] = pvp.GetVictoryPoint().ToString();
            AccountsClient.loginResponse.user.meta["characterName"] = characterName;
            AccountsClient.loginResponse.user.meta["characterLevel"] = Client.ActiveCharacterLevel.ToString();
            AccountsClient.loginResponse.user.meta["characterPower"] = pvp.GetPower(characterName).ToString();
            AccountsClient.loginResponse.user.meta["win"] = pvp.GetWin(characterName).ToString();
            AccountsClient.loginResponse.user.meta["loss"] = pvp.GetLoss(characterName).ToString();
        }

        string currentUserMeta = JsonFx.Json.JsonWriter.Serialize(AccountsClient.loginResponse.user.meta);
        // A plain string comparison of the two serialized forms, so any changed, added or
        // reordered entry marks the profile dirty.
        UserIsDirty = previousUserMeta != currentUserMeta;
    }

    private void SetUserImages(DownloadImageResponse resp)
    {
        for (int i = 0; i < resp.images.Length; i++)
        {
            // Entries that are already cached or that have no image data are skipped, which also
            // keeps Add from hitting a duplicate key.
            if (!cachedPhotos.ContainsKey(resp.images[i].id) && resp.images[i].imageData != null)
            {

                byte[] imgBytes = Convert.FromBase64String(resp.images[i].imageData);
                // The 1x1 texture is only a holder; LoadImage resizes it to the decoded PNG or
                // JPG.
                Texture2D img = new Texture2D(1, 1);
                img.LoadImage(imgBytes);
                
                cachedPhotos.Add(resp.images[i].id, img);
            }
        }

        localUserProfileloading = false;
    }

    public void CallingUserDataUpdated()
    {
        // The null check lets callers clear the callback without breaking this call.
        OnUserDataUpdated?.Invoke();
    }

    public void UserSwitched(string id)
    {
        // The id argument is not passed on; the save data switches on its own state.
        Singleton<GameManager>.Instance.SavedData.SwitchUserSaveData();
    }

    // Bento game specific features
    public void InitializeBentoFeatures(StartPlayerResponse response)
    {
        // Wait to finish social call before triggering the rest of the initialize stuff to ensure sufficient things are available
        StartCoroutine(BentoFeaturesLoginFlow(response));
    }

    /// <summary>
    /// The order matters. Social handling and the event schedule cache start first. Gifting,
    /// relations, invitations and social friends start only once social setup is flagged done and
    /// no wrapper friends remain to fetch. The store catalog images load only after the IAP manager
    /// reports that it is initialized. Each wait checks once per frame with no time limit.
    /// </summary>
    public IEnumerator BentoFeaturesLoginFlow(StartPlayerResponse response)
    {
        GameAccountManager.Instance.HandleBentoSocial();
        Client.EventScheduleClient.CacheEventScheduleData(response.eventScheduleResponse);

        while (!bBentoSocialInitalized)
        {
            yield return new WaitForEndOfFrame();
        }
        while (WrapperFriendsToRetrieve > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        // Each manager created below gets its starting data from the same login response.
        GiftingController.Start(response.startGiftingSystem);

        Singleton<RelationManager>.Create();
        Singleton<RelationManager>.Instance.StartManager(response.relationGetResponse);

        Singleton<InvitationManager>.Create();
        Singleton<InvitationManager>.Instance.StartManager(response.invitationGetResponse);

        Singleton<SocialFriendsManager>.Create();
        Singleton<SocialFriendsManager>.Instance.Initialize();

        // The three managers are kept across scene loads, like this manager's HTTP singletons.
        DontDestroyOnLoad(Singleton<RelationManager>.Instance);
        DontDestroyOnLoad(Singleton<InvitationManager>.Instance);
        DontDestroyOnLoad(Singleton<SocialFriendsManager>.Instance);

        IAPManagerStart(response);

        while (!Singleton<IAPManager>.Instance.Initialized) {
            yield return new WaitForEndOfFrame();
        }

        // The flag is captured by the lambda and set by the loader's callback, which ends the
        // final wait loop.
        bool callComplete = false;
        LoadAllStoreCatalogImages(Singleton<IAPManager>.Instance.GetAllPurchaseCatalogs(),  (x) => {
            callComplete = true;
        });

        while (!callComplete) {
            yield return new WaitForEndOfFrame();
        }
    }

    void FyberStart(string userId)
    {
    }

    /// <summary>
    /// Creates the IAP manager and keeps it across scene loads. Repeated calls return early once it
    /// is initialized, so the handlers are registered only once.
    /// </summary>
    private void IAPManagerStart(StartPlayerResponse resp) {
        Singleton<IAPManager>.Create();
        UnityEngine.Object.DontDestroyOnLoad(Singleton<IAPManager>.Instance);

        if (Singleton<IAPManager>.Instance.Initialized) {
            return;
        }

        IIapClient iapTxClient     = Client.IapClient;

        // Each transaction receipt is handled and the player bar is refreshed. The analytics
        // purchase event is sent only for a successful result that has both an item and a purchase
        // result.
        Action<Transaction> txReceiptsHandler = (x) => {
            PurchaseHandler.HandlePurchase(x);
            
            Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs() { AnimateChange = true });

            if(x.result == Transaction.Result.SUCCESS && x.item != null && x.purchaseResult != null){
                CarnageLeanplum.RealMoneyPurchase(x.item.sku, x.purchaseResult.priceInUSD);
            }
        };

        Action<IAPManagerState> initializationStateCallback = (x) => {
            HandleIAPInit(x);
        };

        IPriceListProvider priceListProvider = null;
        // Keeps the purchase prices that are not null, and those prices build the price list
        // provider.
        var itemsWithNoPrice = resp.iapSystemResponse.purchaseItems
            .Select(x => x.PurchasePrice)
            .Where(x => x != null);

        priceListProvider = new PriceListProvider(itemsWithNoPrice.ToArray());

        //preinitialize
        Singleton<IAPManager>.Instance.Initialize(
            iapTxClient, 
            txReceiptsHandler,
            initializationStateCallback,
            resp.iapSystemResponse,
            Client.ItemTxClient,
            IAPManager.OnPurchaseCallbackState.Process,
            null,
            priceListProvider,
            null
        );
    }

    public void HandleIAPInit(IAPManagerState state) {
        // The remote variable is split on commas, so "a,b" becomes two catalog names. The catalogs
        // are set before the switch, whatever state the initialization reports.
        Singleton<IAPManager>.Instance.SetTabbedStoreCatalogs(Singleton<LeanplumManager>.Instance.GetVariable("store.TabbedStoreCatalogs").valueString.Split(','));

        switch (state) {
            case IAPManagerState.SUCCESS:
                break;
            case IAPManagerState.SUCCESS_WITH_ERRORS:
                break;
            case IAPManagerState.CRITICAL_ERROR:
                break;
        }
    }
    
    //Loads everything that the Store Menu will likely need prior to displaying anything.
    private void LoadAllStoreCatalogImages(List<PurchaseCatalog> catalogList, online.client.services.cms.imagelib.BulkImageLoader.ImagesLoadedDelegate callBack) {

        // Collects image names from each catalog's comma-separated list and from each purchase
        // item's own comma-separated list.
        List<string> objectsToLoadImagesFor = new List<string>();

        // A null catalog list still starts a load, with no images to fetch.
        if (catalogList != null) {
            foreach (PurchaseCatalog purchaseCatalog in catalogList) {

                if (purchaseCatalog.cmsImageNames != null) {
                    string[] catalogImageNames = purchaseCatalog.cmsImageNames.Split(',');

                    for (int i = 0, catalogImageCount = catalogImageNames.Length; i < catalogImageCount; ++i) {
                        objectsToLoadImagesFor.Add(catalogImageNames[i]);
                    }
                }

                for (int i = 0, purchaseItemCount = purchaseCatalog.purchaseItems.Count; i < purchaseItemCount; ++i) {
                    PurchaseItem purchasableItem = purchaseCatalog.purchaseItems[i];
                    string[] purchaseItemImageNames = purchasableItem.cmsImageName.Split(',');

                    for (int j = 0, purchaseItemImageCount = purchaseItemImageNames.Length; j < purchaseItemImageCount; ++j) {
                        objectsToLoadImagesFor.Add(purchaseItemImageNames[j]);
                    }
                }
            }
        }

        // The placeholder texture is encoded to PNG once, and the same byte array is shared by
        // every image entry.
        Texture2D placeHolderTexture = Resources.Load<Texture2D>("Images/512_512_placeholder");
        byte[] placeholderBytes = placeHolderTexture.EncodeToPNG();
        // Duplicate names are dropped first and empty names after, so "a,,a" yields only "a".
        IEnumerable<online.client.services.cms.imagelib.BulkImageLoader.ImageToLoad> imagesToLoad = objectsToLoadImagesFor
            .Distinct()
            .Where(x => !string.IsNullOrEmpty(x))
            .Select((imageName) => {
                return new online.client.services.cms.imagelib.BulkImageLoader.ImageToLoad() {
                    name = imageName,
                    placeholderBytes = placeholderBytes
                };
            });

        // The loader runs as a coroutine on this component, and callBack receives its result.
        StartCoroutine(online.client.services.cms.imagelib.BulkImageLoader.LoadImagesAsync(GameAccountManager.Instance.ImageLibClient, imagesToLoad.ToList(), 60, callBack));
    }

    /**
     * Returns a list of all the player statuses from all active events
     */
    public List<Status> GetAllActiveEventPlayerStatuses()
    {
        // An event counts as active when its start time is at or before now and its end time is
        // after now. The player statuses of each such event are gathered, so a status used by two
        // active events appears twice.
        List<Status> statuses = new List<Status>();
        DateTime now = GARLETOR.Time.GetTime();
        List<EventScheduleDTO> activeEventSchedules = Client.EventScheduleClient.GetActiveEventSchedules();
        for (int i = 0, mi = activeEventSchedules.Count; i < mi; ++i)
        {
            EventScheduleDTO activeEvent = activeEventSchedules[i];
            if (activeEvent.endTime > now && activeEvent.startTime <= now)
            {
                // The rules lookup is by event name, so each active schedule needs a matching
                // event entry in the rules data.
                CarnageEventData eventData = Rules.RulesManager.Instance().GetByName<CarnageEventData>(activeEvent.name);

                foreach (string statusname in eventData.playerStatusNames)
                {
                    statuses.Add(Rules.RulesManager.Instance().GetByName<Status>(statusname));
                }
            }
        }
        return statuses;
    }

    /*
     * Returns a list of all the enemy statuses from all active events
     */
    public List<Status> GetAllActiveEventEnemyStatuses()
    {
        // Works like GetAllActiveEventPlayerStatuses, but reads each active event's enemy status
        // names.
        List<Status> statuses = new List<Status>();
        DateTime now = GARLETOR.Time.GetTime();
        List<EventScheduleDTO> activeEventSchedules = Client.EventScheduleClient.GetActiveEventSchedules();
        for (int i = 0, mi = activeEventSchedules.Count; i < mi; ++i)
        {
            EventScheduleDTO activeEvent = activeEventSchedules[i];
            if (activeEvent.endTime > now && activeEvent.startTime <= now)
            {
                CarnageEventData eventData = Rules.RulesManager.Instance().GetByName<CarnageEventData>(activeEvent.name);

                foreach (string statusname in eventData.enemyStatusNames)
                {
                    statuses.Add(Rules.RulesManager.Instance().GetByName<Status>(statusname));
                }
            }
        }
        return statuses;
    }

    /*
     * Returns a list of all active eventschedules
     */
    public List<EventScheduleDTO> GetAllActiveEvents()
    {

        List<EventScheduleDTO> activeEventSchedules = Client.EventScheduleClient.GetActiveEventSchedules();
        DateTime now = GARLETOR.Time.GetTime();
        // Walking backwards lets RemoveAt run without shifting the indices that are still to be
        // visited.
        for (int i = activeEventSchedules.Count - 1; i > -1; --i)
        {
            EventScheduleDTO activeEvent = activeEventSchedules[i];
            // Uses the same window as the status helpers: start at or before now, end after now.
            if (!(activeEvent.endTime > now && activeEvent.startTime <= now))
            {
                activeEventSchedules.RemoveAt(i);
            }
        }

        // The list returned by GetActiveEventSchedules is changed in place before it is returned.
        return activeEventSchedules;
    }
}

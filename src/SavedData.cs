/*
 * Loads the game's local save files into settings, campaign, fireteam and transaction objects, and
 * starts the player on the online service. Initialize caches the persistence manager, loads each
 * object from a .dat file under its path, then creates a fresh in-memory PlayerData. The Save
 * methods write single objects back to the same file names that the loads read.
 * OnlineManagerInitialize and SwitchUserSaveData each send a player Start request built from a
 * comma-split catalog list. Their success handlers rebuild session data and re-check stored
 * transactions; their failure handlers show a dialog whose retry button sends the same request
 * again. A private LZF compress/decompress pair adds and reads a four-byte length footer.
 */
using System;
using TalviNia;
using online.common;
using online.common.services.iap;
using carnage.common.services.players;
using System.IO;
using Rules;
using TalviNia.Store;
using System.Linq;

public class SavedData
{
    public FireteamLocalData fireteamLocalData { get; private set; }
    public SettingsData settingsData { get; private set; }

    /// <summary>
    /// Set by Initialize and used by LoadPersistenceObject, so Initialize must run before any load.
    /// </summary>
    private TalviNia.PersistenceManager m_persistenceManager;

    public PlayerData PersistentPlayerData; // This object is persistent across players accounts, but is not persisted to disk

    public CampaignData CampaignData;

    public TransactionData StoredTransactionData;

    /// <summary>
    /// Set to true only by StartPlayerSuccess; switching users does not change it.
    /// </summary>
    public bool LucyCarnageStartInitialized;
	
    /// <summary>
    /// Order matters: the manager must be cached before the loads, because LoadPersistenceObject
    /// reads it.
    /// </summary>
    public void Initialize()
    {
        m_persistenceManager = TalviNia.PersistenceManager.Instance;

        InitializePersistenceObjects();
        InitializePlayerData();
    }

    public void OnlineManagerInitialize()
    {
        // The catalog list is the remote variable "store.TabbedStoreCatalogs" split at commas, so
        // "a,b" becomes two catalog names. The first Start passes no extra flag, while the switch
        // and retry paths pass true.
        StartIapSystemRequest startIapRequest = TalviNia.Store.IAPManager.getStartIapSystemRequest(string.Empty, TalviNia.Analytics.LeanplumManager.variables["store.TabbedStoreCatalogs"].valueString.Split(new char[] { ',' }));
        CarnageOnlineManager.Instance.Client.PlayerClient.Start(startIapRequest)
            .WithSuccessHandler(StartPlayerSuccess)
            .WithFailureHandler(StartPlayerFailure)
            .Execute();
    }

    public void SwitchUserSaveData()
    {
        StartIapSystemRequest startIapRequest = TalviNia.Store.IAPManager.getStartIapSystemRequest(string.Empty, TalviNia.Analytics.LeanplumManager.variables["store.TabbedStoreCatalogs"].valueString.Split(new char[] { ',' }));
        CarnageOnlineManager.Instance.Client.PlayerClient.Start(startIapRequest, true)
            .WithSuccessHandler(SwitchPlayerSuccess)
            .WithFailureHandler(SwitchPlayerFailure)
            .Execute();

        // The popup is pushed only if it is not already on top, so repeated switches do not stack
        // it. SwitchPlayerSuccess pops it, and on failure the error dialog is pushed above it.
        if (ScreenManager.Instance.GetTopScreen() as GenericLoadingPopup == null)
        {
            ScreenManager.Instance.PushScreen<GenericLoadingPopup>();

        }
    }

    void InitializePersistenceObjects()
    {
        // Each file loads on its own, so a file that fails to load leaves its own object as the
        // load left it, and the files after it still load.
        settingsData = new SettingsData();
        LoadPersistenceObject("SettingsData.dat", settingsData);

        CampaignData = new CampaignData();
        LoadPersistenceObject("CampaignProgress.dat", CampaignData);

        fireteamLocalData = new FireteamLocalData();
        LoadPersistenceObject("FireteamLocalData.dat", fireteamLocalData);

        StoredTransactionData = new TransactionData();
        LoadPersistenceObject("Transactions.dat", StoredTransactionData);
    }

    /// <summary>
    /// Any exception is logged and swallowed, so obj keeps whatever state the load left in it and
    /// startup goes on.
    /// </summary>
    void LoadPersistenceObject(string fileName, TalviNia.PersistenceManager.IPersistentDataObject obj)
    {
        try
        {
            m_persistenceManager.LoadObject(TalviNia.PersistenceManager.Instance.GetPath() + fileName, obj);
        }
        catch (Exception e)
        {
            GARLETORDebug.LogError("Failed to load " + fileName + ": " + e);
        }
    }

    public void InitializePlayerData()
    {
        PersistentPlayerData = new PlayerData();
    }

    /// <summary>
    /// Whether anything is written is decided inside CampaignData.AttemptSave.
    /// </summary>
    public void SaveCampaignData()
    {
        CampaignData.AttemptSave();
    }

    /// <summary>
    /// Static because it only touches disk. It deletes every .dat file in persistentDataPath, not
    /// just the four named here; the objects in memory keep their values, and the systems that
    /// hold saved state of their own are told through GameManager.ClearSavedData.
    /// </summary>
    public static void ClearPlayerSavedData()
    {
        string[] files = Directory.GetFiles(UnityEngine.Application.persistentDataPath, "*.dat");

        foreach (string file in files)
        {
            System.IO.File.Delete(file);
        }
        Singleton<GameManager>.Instance.SavedDataCleared();
    }

    /// <summary>
    /// Exceptions are discarded without logging. The file name matches the one
    /// InitializePersistenceObjects loads, so the next Initialize reads this data back.
    /// </summary>
    public void SaveFireteamLocalData()
    {
        try
        {
            TalviNia.PersistenceManager.Instance.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + "FireteamLocalData.dat", fireteamLocalData);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Exceptions are ignored as in SaveFireteamLocalData. The file is the one read into
    /// settingsData at load.
    /// </summary>
    public void SaveSettingsData()
    {
        try
        {
            TalviNia.PersistenceManager.Instance.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + "SettingsData.dat", settingsData);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Counts missions across every level-progress entry of the active character. A null list
    /// counts as empty and entries with null missions add nothing. For example, entries with 3
    /// missions, null and 2 missions give 5.
    /// </summary>
    public int LevelProgress()
    {
        int ret = 0;
        foreach (LevelProgress lp in CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.levelProgress ?? new System.Collections.Generic.List<LevelProgress>())
        {
            if (lp.missions != null)
            {
                ret += lp.missions.Count;
            }
        }
        return ret;
    }

    #region COSMOS


    #region PLAYER START COSMOS
    /// <summary>
    /// Marks the player as started and re-checks transactions. It destroys any existing inventory
    /// player object and tells ComponentAccessor about it before the bento features and SessionData
    /// are initialized from this response.
    /// </summary>
    void StartPlayerSuccess(StartPlayerResponse response)
    {
        LucyCarnageStartInitialized = true;

        CheckForUnfinishedTransactions();

        if (Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject != null)
        {
            UnityEngine.Object.Destroy(Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go);
            ComponentAccessor.OnGameObjectDestroy(Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go);
        }

        CarnageOnlineManager.Instance.InitializeBentoFeatures(response);

        Singleton<GameManager>.Instance.SessionData.Initialize();
    }

    /// <summary>
    /// Shows a server-error dialog whose retry button calls RetryPlayerStart. The true return value
    /// is handed back to the online client.
    /// </summary>
    bool StartPlayerFailure(online.client.bootstrap.IRequestInfo failedRequest, int reason, string description)
    {
        online.common.ApplicationCode errorCode = reason.ToApplicationCode();

        ScreenManager.Instance.PushScreen<UIDialogScreen>().Setup(LocManager.Instance.GetLocString("CLF_server_error_title"), LocManager.Instance.GetLocString("CLF_server_error_description"), new UIDialogScreen.ButtonParams(LocManager.Instance.GetLocString("retry_id"), UnityEngine.Color.white, RetryPlayerStart));

        return true;
    }

    /// <summary>
    /// Pops the error dialog first, then resends Start with the same handlers, so each failure
    /// brings the dialog back until a start succeeds.
    /// </summary>
    void RetryPlayerStart()
    {
        ScreenManager.Instance.PopScreen();

        CarnageOnlineManager.Instance.Client.PlayerClient.Start(TalviNia.Store.IAPManager.getStartIapSystemRequest(string.Empty, TalviNia.Analytics.LeanplumManager.variables["store.TabbedStoreCatalogs"].valueString.Split(new char[] { ',' })), true)
            .WithSuccessHandler(StartPlayerSuccess)
            .WithFailureHandler(StartPlayerFailure)
            .Execute();
    }

    #endregion

    #region COSMOS SWITCH

    /// <summary>
    /// SessionData is reinitialized before the inventory player is switched to the rules object
    /// named by the active character's characterType. Then the loading popup is removed,
    /// transactions are re-checked and the player bar refreshes with animation. The campaign map
    /// and codex refresh only where they exist.
    /// </summary>
    void SwitchPlayerSuccess(StartPlayerResponse response)
    {
        Singleton<GameManager>.Instance.SessionData.Initialize();

        Rules.Object obj = RulesManager.Instance().GetByID<Rules.Object>(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.characterType, true);
        Singleton<GameManager>.Instance.SessionData.SwitchInventoryPlayer(obj.name);

        if (ScreenManager.Instance != null)
        {
            ScreenManager.Instance.PopScreen<GenericLoadingPopup>();
        }

        CheckForUnfinishedTransactions();

        Singleton<EventBus>.Instance.Send<RefreshPlayerBarEventArgs>(new RefreshPlayerBarEventArgs()
        {
            AnimateChange = true
        });

        if (Singleton<CampaignManager>.Exists)
        {
            Singleton<CampaignManager>.Instance.UpdateCampaignMap();
        }

        if (CodexManager.Instance != null)
        {
            CodexManager.Instance.InitCodex();
        }
    }

    /// <summary>
    /// Same dialog as StartPlayerFailure, but the retry button is wired to RetrySwitchPlayer.
    /// </summary>
    bool SwitchPlayerFailure(online.client.bootstrap.IRequestInfo failedRequest, int reason, string description)
    {
        online.common.ApplicationCode errorCode = reason.ToApplicationCode();

        ScreenManager.Instance.PushScreen<UIDialogScreen>().Setup(LocManager.Instance.GetLocString("CLF_server_error_title"), LocManager.Instance.GetLocString("CLF_server_error_description"), new UIDialogScreen.ButtonParams(LocManager.Instance.GetLocString("retry_id"), UnityEngine.Color.white, RetrySwitchPlayer));

        return true;
    }

    /// <summary>
    /// Pops the top screen, which is the error dialog above the loading popup, and sends the switch
    /// request again.
    /// </summary>
    void RetrySwitchPlayer()
    {
        ScreenManager.Instance.PopScreen();

        CarnageOnlineManager.Instance.Client.PlayerClient.Start(TalviNia.Store.IAPManager.getStartIapSystemRequest(string.Empty, TalviNia.Analytics.LeanplumManager.variables["store.TabbedStoreCatalogs"].valueString.Split(new char[] { ',' })), true)
            .WithSuccessHandler(SwitchPlayerSuccess)
            .WithFailureHandler(SwitchPlayerFailure)
            .Execute();
    }

    #endregion

    /// <summary>
    /// Works through GameManager's SavedData, not necessarily this instance. RevalidationComplete
    /// is passed as the callback and calls back here, so checks repeat for as long as
    /// TransactionData invokes it.
    /// </summary>
    void CheckForUnfinishedTransactions()
    {
        if (!Singleton<GameManager>.Instance.SavedData.StoredTransactionData.CheckForUnfinishedTransactions(RevalidationComplete))
        {
        }
    }

    void RevalidationComplete()
    {
        CheckForUnfinishedTransactions();
    }
    #endregion

    #region Compression
    /// <summary>
    /// The output buffer is twice the input size. The LZF bytes are followed by the original length
    /// as four big-endian bytes, then the array is trimmed. For example, 1000 bytes that compress
    /// to 300 give 304 bytes ending 00 00 03 E8.
    /// </summary>
    private static byte[] Compress(byte[] decompressedObject)
    {
        byte[] compressedBytes = new byte[decompressedObject.Length * 2];

        TalviNia.LZF lzf = new TalviNia.LZF();
        int compLen = lzf.Compress(decompressedObject, decompressedObject.Length, compressedBytes, compressedBytes.Length);

        int decompLen = decompressedObject.Length;
        byte[] tmp = BitConverter.GetBytes(decompLen);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(tmp);

        byte[] footerBytes = tmp;

        for (int i = 0; i < 4; i++)
        {
            compressedBytes[compLen] = footerBytes[i];
            compLen++;
        }
        Array.Resize(ref compressedBytes, compLen);

        MemoryStream m = new MemoryStream(compressedBytes);
        byte[] byteArray = m.ToArray();

        return byteArray;
    }

    /// <summary>
    /// Reverses Compress: the last four bytes are read as a big-endian length, and everything
    /// before them is LZF data. Null or empty input, or a footer length of zero or less, returns
    /// null.
    /// </summary>
    private static byte[] Decompress(byte[] compressedObject)
    {
        byte[] decompressedBytes = null;
        if (compressedObject != null && compressedObject.Length > 0)
        {
            byte[] footerBytes = new byte[4];

            int compLen = compressedObject.Length - 4;
            for (int i = 0; i < 4; i++)
                footerBytes[i] = compressedObject[compLen + i];

            if (BitConverter.IsLittleEndian)
                Array.Reverse(footerBytes);
            int dataLen = BitConverter.ToInt32(footerBytes, 0);

            if (dataLen > 0)
            {
                decompressedBytes = new byte[dataLen];
                TalviNia.LZF.Decompress(compressedObject, compLen, decompressedBytes, dataLen);
                MemoryStream m = new MemoryStream(decompressedBytes);
                decompressedBytes = m.ToArray();
            }
        }
        return decompressedBytes;
    }
    #endregion

    public class Key
    {
        public static String PLAYER_CHARACTER_ID = "PLAYER_CHARACTER_ID";
        public static String PLAYER_LEVEL = "PLAYER_LEVEL";
        public static String PLAYER_EXP = "PLAYER_EXP";
        public static String PLAYER_EQUIPMENT = "PLAYER_EQUIPMENT";
    }
}

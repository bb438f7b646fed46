using System;
using System.Collections;
using Rules;
using TalviNia;
using UnityEngine;

/// <summary>
/// The game loader's screen. It runs a loading phase's jobs one after another on the loader,
/// showing each job's name and moving the loading bar by the job's share of it, cycles the
/// loading backgrounds while the phase asks for it, and calls back when the phase is done. Once
/// the loader is ready it pushes the splash screen, which takes the game on to the landing screen.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Shown one at a time, each for backgroundSeconds, while a phase that cycles them runs.
    /// </summary>
    public GameObject[] loadingBackgrounds;
    public float backgroundSeconds = 4f;

    private bool m_loading;
    private int m_phase;
    private bool m_splashPushed;
    private float m_phaseProgress;

    /// <summary>
    /// The job names are localised, so the localisation comes first.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(Singleton<LocManager>.Create());
    }

    void Update()
    {
        if (GameLoader.Ready && !m_splashPushed)
        {
            m_splashPushed = true;
            ScreenManager.Instance.PushScreen<SplashScreenContext>();
        }
    }

    public void StartLoading(AsyncLoadingJob[] jobs, Action onComplete, GameLoader loader, bool cycleBackgrounds)
    {
        m_loading = true;
        m_phase++;
        m_phaseProgress = 0f;
        if (cycleBackgrounds && loadingBackgrounds.Length > 0)
        {
            loader.StartCoroutine(CycleBackgrounds(m_phase));
        }
        loader.StartCoroutine(RunJobs(jobs, onComplete, loader));
    }

    /// <summary>
    /// Cycles until the phase it was started for is over.
    /// </summary>
    private IEnumerator CycleBackgrounds(int phase)
    {
        for (int shown = 0; m_loading && m_phase == phase; shown = (shown + 1) % loadingBackgrounds.Length)
        {
            for (int i = 0; i < loadingBackgrounds.Length; i++)
            {
                loadingBackgrounds[i].SetActive(i == shown);
            }
            yield return new WaitForSeconds(backgroundSeconds);
        }
    }

    private IEnumerator RunJobs(AsyncLoadingJob[] jobs, Action onComplete, GameLoader loader)
    {
        foreach (AsyncLoadingJob job in jobs)
        {
            string name = job.DisplayName;
            Debug.Log(string.Format("LoadingScreen: {0} ({1})", name, job.Type));
            if (GameLoadingProgressBar.Instance != null)
            {
                GameLoadingProgressBar.Instance.SetCurrentLoadingStageName(name);
            }
            ShowProgress(job, 0f);
            yield return loader.StartCoroutine(RunJob(job, loader));
            m_phaseProgress += job.TotalBarPercentage;
            ShowProgress(null, 1f);
        }
        m_loading = false;
        onComplete();
    }

    /// <summary>
    /// The bar shows the shares of the jobs done so far plus the done part of this job's share.
    /// </summary>
    private void ShowProgress(AsyncLoadingJob job, float jobProgress)
    {
        if (GameLoadingProgressBar.Instance != null)
        {
            GameLoadingProgressBar.Instance.SetCurrentLoadingStageProgress(jobProgress);
            GameLoadingProgressBar.Instance.SetTotalProgress(m_phaseProgress + (job != null ? job.TotalBarPercentage * jobProgress : 0f));
        }
    }

    private IEnumerator RunJob(AsyncLoadingJob job, GameLoader loader)
    {
        CarnageAssetBundleManager bundles = Singleton<CarnageAssetBundleManager>.Instance;
        switch (job.Type)
        {
            case AsyncLoadingJobType.CreateForLogin:
                DontDestroyOnLoad(Singleton<GameManager>.Create());
                GameManager.Instance.m_debug = loader.m_debugSettings;
                GameManager.Instance.SavedData.InitializePlayerData();
                DontDestroyOnLoad(Singleton<EventBus>.Create());
                DontDestroyOnLoad(Singleton<PersistenceManager>.Create());
                DontDestroyOnLoad(Singleton<TransitionManager>.Create());
                Singleton<TransitionManager>.Instance.Initialize();
                DontDestroyOnLoad(Singleton<AssetManager>.Create());
                Singleton<AssetManager>.Instance.Initialize();
                DontDestroyOnLoad(CarnageOnlineManager.Create());
                DontDestroyOnLoad(Singleton<CarnageLoginFlow>.Create());
                DontDestroyOnLoad(Singleton<LucyRequestDispatcher>.Create());
                break;

            case AsyncLoadingJobType.InitializeForLogin:
                CarnageOnlineManager.Instance.Initialize();
                break;

            case AsyncLoadingJobType.LucyLogin:
                Singleton<CarnageLoginFlow>.Instance.InitiatiateLoginProcess();
                while (!Singleton<CarnageLoginFlow>.Instance.Ready())
                {
                    yield return null;
                }
                break;

            case AsyncLoadingJobType.CreateRemaining:
                RulesSystemCallbacks.Init();
                DontDestroyOnLoad(Singleton<CarnageAssetBundleManager>.Create());
                Singleton<CarnageAssetBundleManager>.Instance.Initialize();
                DontDestroyOnLoad(Singleton<Audio.AudioManager>.Create());
                DontDestroyOnLoad(Singleton<VFXManager>.Create());
                DontDestroyOnLoad(Singleton<GameModeManager>.Create());
                DontDestroyOnLoad(Singleton<QuestManager>.Create());
                DontDestroyOnLoad(Singleton<FireteamManager>.Create());
                DontDestroyOnLoad(Singleton<PvPManager>.Create());
                DontDestroyOnLoad(Singleton<OnboardingManager>.Create());
                DontDestroyOnLoad(Singleton<SearchManager>.Create());
                DontDestroyOnLoad(Singleton<SceneInfoManager>.Create());
                DontDestroyOnLoad(Singleton<MemoryManager>.Create());
                DontDestroyOnLoad(Singleton<DeviceQualityManager>.Create());
                break;

            case AsyncLoadingJobType.XMLDataAssetBundle:
                // The rules data may come in a bundle of its own, which the asset manager then
                // reads before the packaged files; a version list without it leaves the packaged
                // files.
                while (!bundles.Ready)
                {
                    yield return null;
                }
                bundles.EnqueueAssetBundle("XMLData", BundleInfo.Type.PREFAB);
                bundles.DownloadQueued();
                while (!bundles.DownloadsComplete)
                {
                    ShowProgress(job, bundles.CurrentProgress);
                    yield return null;
                }
                break;

            case AsyncLoadingJobType.XMLReader:
                IEnumerator read = new XMLReader().ReadXMLCoroutine(job.JobData, new Type[] { typeof(GameData) });
                while (read.MoveNext())
                {
                    yield return null;
                }
                LocManager.Instance.ReadLocExtFileFromAssetManager();
                break;

            case AsyncLoadingJobType.DumpXMLDataAssetBundle:
                bundles.UnloadUneededAssets(BundleInfo.Type.PREFAB, false);
                break;

            case AsyncLoadingJobType.InitializeAnalytics:
                CarnageLeanplum.InitializeAnalytics();
                break;

            case AsyncLoadingJobType.LucyStartPlayerRequest:
                GameManager.Instance.SavedData.OnlineManagerInitialize();
                while (!GameManager.Instance.SavedData.LucyCarnageStartInitialized)
                {
                    yield return null;
                }
                CarnageLeanplum.AppLaunch();
                break;

            case AsyncLoadingJobType.InitItemTxCache:
                // The start request's answer has filled the item cache already.
                break;

            case AsyncLoadingJobType.InitializeRemaining:
                // The transition wipe comes up once the rules data is read: its monitor looks its
                // sounds up there when it starts.
                GameManager.Instance.TransitionWipe.SetActive(true);
                Singleton<FireteamManager>.Instance.Initialize();
                Singleton<QuestManager>.Instance.Initialize();
                Singleton<PvPManager>.Instance.Initialize();
                Singleton<OnboardingManager>.Instance.Initialize();
                Singleton<SceneInfoManager>.Instance.Initialize();
                Singleton<Audio.AudioManager>.Instance.Initialize(false, 0);
                Singleton<VFXManager>.Instance.Initialize();
                Singleton<SearchManager>.Instance.Initialize();
                Achievements.Register();
                break;

            case AsyncLoadingJobType.MainDataAssetBundle:
                bundles.DownloadInitialBundles();
                int total = bundles.PendingDownloads;
                while (!bundles.DownloadsComplete)
                {
                    ShowProgress(job, total == 0 ? 0f : 1f - bundles.PendingDownloads / (float)total);
                    yield return null;
                }
                break;
        }
    }
}

/*
 * Drives startup loading. Start builds an ordered list of loading phases. After a short frame
 * delay, Update hands one phase at a time to the loading screen and sets the static Ready flag
 * once every phase has reported completion.
 */
using System.Collections.Generic;
using UnityEngine;
using TalviNia;
using TalviNia.Cross;
using System;

// GameLoader - Runs at startup and calls lower level systems to continue initialization
public class GameLoader : MonoBehaviour
{
    public LoadingScreen loadingScreen;
    public DebugSettings m_debugSettings = new DebugSettings();

    private int loadingPhasesCompleted;
    private bool loadingPhaseInProgress;

    /// <summary>
    /// Update skips its first 10 calls: the post-decrement compares the values 10 through 1 against
    /// zero, so the 11th call is the first to go on.
    /// </summary>
    private int framesTillInit = 10;        
    /// <summary>
    /// Static and never reset here; once it is true, Update returns immediately.
    /// </summary>
    public static bool Ready = false;
    public static List<Action> actionsAfterReady = new List<Action>();

    private List<AsyncLoadingPhase> loadingPhases = new List<AsyncLoadingPhase>();
   
    void Start ()
    {
        // Each job's last argument is its share of the loading bar. The XMLReader job, which also
        // carries a file path as job data, takes the largest share at 0.410. The true flag makes
        // this phase cycle loading backgrounds.
        AsyncLoadingPhase login = new AsyncLoadingPhase(new AsyncLoadingJob[]{
            new AsyncLoadingJob(AsyncLoadingJobType.CreateForLogin, 0.02f),
            new AsyncLoadingJob(AsyncLoadingJobType.InitializeForLogin, 0.02f),
            new AsyncLoadingJob(AsyncLoadingJobType.LucyLogin, 0.02f),
            new AsyncLoadingJob(AsyncLoadingJobType.CreateRemaining, 0.02f),
            new AsyncLoadingJob(AsyncLoadingJobType.XMLDataAssetBundle, 0.10f),
            new AsyncLoadingJob(AsyncLoadingJobType.XMLReader, "Data/filesFTP.xml", 0.410f),
            new AsyncLoadingJob(AsyncLoadingJobType.DumpXMLDataAssetBundle, 0.015f),
            new AsyncLoadingJob(AsyncLoadingJobType.InitializeAnalytics, 0.01f),
            new AsyncLoadingJob(AsyncLoadingJobType.LucyStartPlayerRequest, 0.225f),
            new AsyncLoadingJob(AsyncLoadingJobType.InitItemTxCache, 0.07f),
            new AsyncLoadingJob(AsyncLoadingJobType.InitializeRemaining, 0.05f),
  
        }, true);

        loadingPhases.Add(login);

        AsyncLoadingPhase postLogin = new AsyncLoadingPhase(new AsyncLoadingJob[]{
                new AsyncLoadingJob(AsyncLoadingJobType.MainDataAssetBundle, 1f)
        }, false );

        loadingPhases.Add(postLogin);
    }
	
	// Update is called once per frame
	public void Update ()
	{
        if (framesTillInit-- > 0)
        {
            return;
        }
        
		if (Ready)
		{
			return;
		}

        if (loadingPhasesCompleted < loadingPhases.Count)
        {
            // The in-progress flag keeps the same phase from being restarted every frame while the
            // loading screen is still working on it.
            if (!loadingPhaseInProgress)
            {
                loadingPhaseInProgress = true;
                // The phase index is the count of completed phases, so phases run strictly in list
                // order: login first, then postLogin.
                loadingScreen.StartLoading(
                               loadingPhases[loadingPhasesCompleted].LoadingJobs, 
                               LoadingPhaseComplete,
                               this, 
                               loadingPhases[loadingPhasesCompleted].CycleLoadingBackgrounds);
            }
        }
        else
        {
            Ready = true;
        }
	}

    /// <summary>
    /// Passed to the loading screen as the completion callback; advancing the count lets the next
    /// Update start the following phase.
    /// </summary>
    private void LoadingPhaseComplete()
    {
        loadingPhaseInProgress = false;
        loadingPhasesCompleted++;
    }
}

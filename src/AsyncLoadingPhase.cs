using TalviNia;

/// <summary>
/// AsyncLoadingPhase -  Data structure for storing data relevant to a game load phase
/// Load phases are groups of AsyncLoadingJobs that are run in succession, generally with a loading
/// screen shown. this allows us to get to the main menu, and then reuse the load screen when
/// a mission is taken or exited.
/// </summary>
public class AsyncLoadingPhase
{ 
    /// <summary>
    /// The job array is kept by reference. Changing the caller's array changes the phase.
    /// </summary>
    private AsyncLoadingJob[] loadingJobs;
    public AsyncLoadingJob[] LoadingJobs
    {
        get { return loadingJobs; }
    }

	private bool cycleLoadingBackgrounds;
	public bool CycleLoadingBackgrounds
    {
		get { return cycleLoadingBackgrounds; }
	}
    
	public AsyncLoadingPhase(AsyncLoadingJob[] _loadingJobs, bool _cycleLoadingBackgrounds)
    {
        loadingJobs = _loadingJobs;

		cycleLoadingBackgrounds = _cycleLoadingBackgrounds;
    }
	
}

/// <summary>
/// AsyncLoadingJob - Represents any individual job for the async loading routine to accomodate
/// </summary>
public class AsyncLoadingJob
{
    private AsyncLoadingJobType type;
    public AsyncLoadingJobType Type
    {
        get { return type; }
    }

    private string jobData;
    public string JobData
    {
        get { return jobData; }
    }

    private float totalBarPercentage;
    public float TotalBarPercentage
    {
        get { return totalBarPercentage; }
    }

    private string displayName;
    public string DisplayName
    {
        get {
            // The name is looked up once on first read and then cached. The enum-to-string cache
            // is used when it exists.
            if (displayName == null)
            { 
                if (ReflectionCache.Instance != null)
                {
                    displayName = LocManager.Instance.GetLocString("loading_" + ReflectionCache.Instance.EnumToString<AsyncLoadingJobType>(type));
                }
                else
                {
                    displayName = LocManager.Instance.GetLocString("loading_" + type.ToString());
                }
            }
            return displayName; 
        }
    }
    
    /// <summary>
    /// This overload looks up the display name immediately under the "loading_" key prefix. The
    /// other overloads put it off until first read.
    /// </summary>
    public AsyncLoadingJob(AsyncLoadingJobType _type, string _jobData, float _barPercentage, string _displayName)
    {
        type = _type;
        jobData = _jobData;
        totalBarPercentage = _barPercentage;
        displayName = LocManager.Instance.GetLocString("loading_" + _displayName);
    }

    public AsyncLoadingJob(AsyncLoadingJobType _type, string _jobData, float _barPercentage)
    {
        type = _type;
        jobData = _jobData;
        totalBarPercentage = _barPercentage;
    }

    /// <summary>
    /// With this overload jobData stays null.
    /// </summary>
    public AsyncLoadingJob(AsyncLoadingJobType _type, float _barPercentage)
    {
        type = _type;
        totalBarPercentage = _barPercentage;
    }
}

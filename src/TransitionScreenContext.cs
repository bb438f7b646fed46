/*
 * Runs the transition screen. After the game loader scene it times a minimum delay; otherwise it
 * consumes the memory manager's low-memory flag and, below the warning threshold, forces a garbage
 * collection. A static counter shared by every transition screen limits the low-memory warning to
 * once per annoyanceFrequency flagged transitions.
 */
using TalviNia.Tags;
using System;

public class TransitionScreenContext : ScreenContext
{
	public const int annoyanceFrequency = 5;

	/// <summary>
	/// Starts at 4, so the first flagged transition reaches 5 and shows the warning. Once the
	/// message is hidden, Update resets the counter to 0, and five more flagged transitions are
	/// needed before the warning shows again.
	/// </summary>
	static int lowMemoryActivatedCounter = annoyanceFrequency-1;
	bool showLowMemoryWarning = false;
	bool waitDelayTime = false;
	DateTime showingTransitionScreen;
	float minDelay = 3f;

	public override void Start()
	{
		if (GameManager.Instance != null && GameManager.Instance.lastSceneName.Equals("0. gameloader"))
		{
			waitDelayTime = true;
			showingTransitionScreen = DateTime.UtcNow;
		}
		else
		{
			if (MemoryManager.Instance.isLowMemoryWarningMessage)
			{
				MemoryManager.Instance.isLowMemoryWarningMessage = false;
				lowMemoryActivatedCounter++;
				showLowMemoryWarning = true;
			}

			if (lowMemoryActivatedCounter < annoyanceFrequency)
			{
				MemoryManager.Instance.GCCollect();
			}
		}
	}
	private void Update()
	{
		if (lowMemoryActivatedCounter >= annoyanceFrequency)
		{
			if (showLowMemoryWarning)
			{
				GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>().m_lowMemoryWarningMessage.SetActive(true);
				showLowMemoryWarning = false;
			}
			else if (GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>().m_lowMemoryWarningMessage.activeSelf == false)
			{
				lowMemoryActivatedCounter = 0;
			}
		}
		else if (waitDelayTime)
		{
			if ((DateTime.UtcNow - showingTransitionScreen).TotalSeconds > minDelay)
			{
				waitDelayTime = false;
			}
		}
	}
}

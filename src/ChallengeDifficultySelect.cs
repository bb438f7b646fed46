/*
 * Drives a carousel of three challenge cards and keeps the session's chosen challenge in step with
 * it. Awake builds the cards and hooks the centering and drag callbacks.
 * RefreshChallengeDifficultiesForCurrentNode fills the cards and selects the highest unlocked one,
 * and gamepad input in Update and finished drags both move the selection through CycleLeft and
 * CycleRight. The selection may rest on a locked card, but only unlocked indices are written into
 * session data. ChallengeDifficultySelectionChanged tells listeners whether the current card is
 * unlocked.
 */
using UnityEngine;

public class ChallengeDifficultySelect : MonoBehaviour 
{
	public delegate void ChallengeDifficultySelectionChangedDelegate(bool unlocked);
	public ChallengeDifficultySelectionChangedDelegate ChallengeDifficultySelectionChanged;
	
	[SerializeField]
	private GameObject m_challengeItemPrefab;
	
	[SerializeField]
	private UIGrid m_challengeDifficultiesGrid;
	
	[SerializeField]
	private UIScrollView m_challengeDifficultiesScrollView;
		
	/// <summary>
	/// One card per challenge index; the count 3 is hard-coded here and in the loops and bounds
	/// below.
	/// </summary>
	private ChallengeDifficultyItem[] m_challengeDifficultiesItems = new ChallengeDifficultyItem[3];
	
	private UICenterOnChild m_centerGridOnChild;
	
	private Vector3 m_lastScrollPosition;
	
	private int m_selectedChallengeIndex;
	
	private int m_largestUnlockedChallengeIndex;

	private bool m_gridScrolling;

	void Awake()
	{
		for(int i = 0; i < 3; ++i)
		{
			GameObject g = NGUITools.AddChild(m_challengeDifficultiesGrid.gameObject, m_challengeItemPrefab);
			m_challengeDifficultiesItems[i] = g.GetComponent<ChallengeDifficultyItem>();
		}
		
		m_centerGridOnChild = m_challengeDifficultiesGrid.gameObject.GetComponent<UICenterOnChild>();
		
		// m_gridScrolling is true from onCenter until onFinished, and Update reads it to ignore
		// gamepad steps while the grid is animating.
		m_centerGridOnChild.onFinished = () => 
		{
			m_centerGridOnChild.enabled = false;
			m_gridScrolling = false;
		};
		
		m_centerGridOnChild.onCenter = (GameObject go) =>
		{
			m_gridScrolling = true;
		};
		
		// Drag start records the first card's world position, which HandleScrollViewDragFinished
		// compares against to pick a direction.
		m_challengeDifficultiesScrollView.onDragStarted = () =>
		{
			m_lastScrollPosition = m_challengeDifficultiesItems[0].transform.position;
		};
		
		m_challengeDifficultiesScrollView.onDragFinished = HandleScrollViewDragFinished;
	}
	
	void Update()
	{
		if(GamepadManager.Instance.PadCount() > 0)
		{
			if(!m_gridScrolling)
			{
				float padLeft = GamepadManager.Instance.getAnalog(ControllerAnalogs.LeftStickX);
				// Right input calls CycleLeft, which moves to the next higher index; left input
				// calls CycleRight, which moves to a lower one.
				if(padLeft > 0 || GamepadManager.Instance.isDown(ControllerButtons.DPadRight))
				{
					CycleLeft();
				}
				else if(padLeft < 0 || GamepadManager.Instance.isDown(ControllerButtons.DPadLeft))
				{
					CycleRight();
				}
			}
		}
	}
	
	public void RefreshChallengeDifficultiesForCurrentNode()
	{
		var levelProgress = CarnageDTOExtensions.GetLevelProgressForID(
			CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter,
			Singleton<GameManager>.Instance.SessionData.currentNode.id);
		
		// Ends as the highest i whose direct predecessor has 3 stars, e.g. stars 3,3,0 give 2 and
		// 3,1,0 give 1; it stays 0 when challenge 0 lacks 3 stars.
		int locksChallengesIndex = 0;
		
		for(int i = 0; i < 3; ++i)
		{
			m_challengeDifficultiesItems[i].RefreshFromLevelResultsStats(levelProgress, i);
			
			if(i > 0 && levelProgress.GetStarsForChallengeIndex(i-1) == 3)
				locksChallengesIndex = i;
		}	
		
		m_largestUnlockedChallengeIndex = locksChallengesIndex;
		
		m_selectedChallengeIndex = locksChallengesIndex;		
		
		// Session data points at the highest unlocked challenge before any centering starts.
		RecordChallengeDifficultySelection(m_largestUnlockedChallengeIndex);

		m_challengeDifficultiesScrollView.ResetPosition();
		
		// Waits a frame after ResetPosition before centering; the event here always reports
		// unlocked, because the selection equals the largest unlocked index.
		StartCoroutine(Coroutines.DelayOneFrame(() =>
		{
			if (ChallengeDifficultySelectionChanged != null)
			{
				ChallengeDifficultySelectionChanged(m_selectedChallengeIndex <= m_largestUnlockedChallengeIndex);
			}
			m_centerGridOnChild.CenterOn(
				m_challengeDifficultiesItems[m_selectedChallengeIndex].transform);
			m_centerGridOnChild.enabled = false;
		}));
	}
	
	private void RecordChallengeDifficultySelection(int challengeIndex)
	{
		var gameMan = Singleton<GameManager>.Instance;
		
		gameMan.SessionData.currentChallengeIndex = challengeIndex;
		
		// Replaces the session's challenge, regenerates its gameplay from the player's inventory
		// object and notifies onboarding; this runs on every move to an unlocked card.
		gameMan.SessionData.currentChallenge = gameMan.SessionData.currentMission.challengeList[gameMan.SessionData.currentChallengeIndex];
		
		gameMan.SessionData.currentChallengeGameplay = gameMan.SessionData.currentChallenge.GenerateGameplay(gameMan.SessionData.InventoryPlayerObject.go);
		
		Singleton<OnboardingManager>.Instance.RunMissionChallengeSelected();
	}
	
	private void HandleScrollViewDragFinished()
	{
		
		var curPos = m_challengeDifficultiesItems[0].transform.position;
		
		var diff = curPos - m_lastScrollPosition;
		
		// A negative x shift means the cards were dragged left, which advances to the next index;
		// zero movement only re-centers nothing.
		if(diff.x < 0)
		{	
			CycleLeft();
		}
		else if(diff.x > 0)
		{
			CycleRight();
		}
	}
	
	private void CycleLeft()
	{
		// Stops at index 2; the current card is re-centered even when the index did not change,
		// which snaps the grid back after a drag past the end.
		if(m_selectedChallengeIndex < 2)
		{
			m_selectedChallengeIndex += 1;
			// Locked indices are shown but not recorded, so session data keeps the last unlocked
			// challenge while the event reports false.
			if(m_selectedChallengeIndex <= m_largestUnlockedChallengeIndex)
			{
				RecordChallengeDifficultySelection(m_selectedChallengeIndex);
			}
			if (ChallengeDifficultySelectionChanged != null)
			{
				ChallengeDifficultySelectionChanged(m_selectedChallengeIndex <= m_largestUnlockedChallengeIndex);
			}
		}
		
		m_centerGridOnChild.CenterOn(m_challengeDifficultiesItems[m_selectedChallengeIndex].transform);
	}
	
	private void CycleRight()
	{
		// Mirror of CycleLeft, bounded below at 0.
		if(m_selectedChallengeIndex > 0)
		{
			m_selectedChallengeIndex -= 1;
			if(m_selectedChallengeIndex <= m_largestUnlockedChallengeIndex)
			{
				RecordChallengeDifficultySelection(m_selectedChallengeIndex);
			}
			if (ChallengeDifficultySelectionChanged != null)
			{
				ChallengeDifficultySelectionChanged(m_selectedChallengeIndex <= m_largestUnlockedChallengeIndex);
			}
		}
		
		m_centerGridOnChild.CenterOn(m_challengeDifficultiesItems[m_selectedChallengeIndex].transform);		
	}
}

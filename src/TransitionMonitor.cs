/*
 * Drives a screen-transition wipe as a per-frame state machine. StartExit moves it to ExitScreen,
 * then Update goes through Exiting to Hold. It leaves Hold only after StartEnter has set
 * readyForEnter, then passes through EnterScreen and Entering back to Off, where
 * DoneEnteringScreen cleans up. The wipe plays Animation clips when a child Animation exists, and
 * TweenPosition groups otherwise. Both start calls return the same shared AsyncLoadOp. Its isDone
 * flag is cleared by those calls and set again in Off, while waiting in Hold, and every frame when
 * no camera was found.
 */
using UnityEngine;
using System.Collections;
using TalviNia;


public class TransitionMonitor : MonoBehaviour
{
    /// <summary>
    /// Found among the children in Start. Without it, Update only marks the operation done, and no
    /// wipe ever plays.
    /// </summary>
    private Camera m_transitionWipeCamera;
    private Animation m_transitionWipeAnimation;

    public GameObject m_tweenTransitionEnterController;
    public GameObject m_tweenTransitionExitController;
    public GameObject m_lowMemoryWarningMessage;
    public GameObject m_noConnectionWarningMessage;
    public GameObject m_loadingScreen;
    public GameObject m_loadingIcon;
    public GameObject m_screenCollider;
    public FontPrecalculateSize m_precalculateGameplayFont;
    public delegate void GameSpecificLoadingScreen();
    /// <summary>
    /// Filled only in Start, and only when both controllers are assigned.
    /// </summary>
    TweenPosition[] m_enterTweens;
    TweenPosition[] m_exitTweens;
    private static Coroutines.Condition s_customSetup;
    private static GameSpecificLoadingScreen s_loadingScreenElementsDelegate;

    /// <summary>
    /// An empty default lets it be invoked without a null check; it runs just before the loading
    /// screen is shown.
    /// </summary>
    public GameSpecificLoadingScreen SetupLoadingScreen = () => { };

    /// <summary>
    /// ExitScreen and EnterScreen each last one frame and start playback. Exiting and Entering poll
    /// until it finishes, and Hold waits for StartEnter.
    /// </summary>
    private enum WipeState
    {
        Off,
        ExitScreen,
        Exiting,
        Hold,
        EnterScreen,
        Entering
    }

    WipeState m_wipeState;
    /// <summary>
    /// Starts out done, so callers polling it before any transition do not wait.
    /// </summary>
    TransitionManager.AsyncLoadOp animatingOperation = new TransitionManager.AsyncLoadOp { isDone = true };

    /// <summary>
    /// While this is false, StartExit still clears isDone but leaves the state alone. If the state
    /// is Off, the next Update sets isDone back to true.
    /// </summary>
    public bool TransitionsEnabled = false;
    public bool shouldShowLoadingScreen = false;
    public bool clearOfBundleDownloadingPhase = false;
    private Rules.SFXTrigger m_audioTriggerOpen;
    private Rules.SFXTrigger m_audioTriggerClose;
    private bool readyForEnter = false;

    void Start()
    {
        m_transitionWipeCamera = gameObject.GetComponentInChildren<Camera>();
        m_transitionWipeAnimation = gameObject.GetComponentInChildren<Animation>();
        if (null != m_transitionWipeCamera)
            m_transitionWipeCamera.enabled = false;
        RestoreAutomaticWipeTriggers();

        if (null != m_tweenTransitionEnterController && null != m_tweenTransitionExitController)
        {
            // The controllers are switched on briefly because GetComponentsInChildren without
            // includeInactive skips inactive objects. Without this step the tween arrays would
            // come back empty.
            m_tweenTransitionEnterController.SetActive(true);
            m_tweenTransitionExitController.SetActive(true);
            m_enterTweens = m_tweenTransitionEnterController.GetComponentsInChildren<TweenPosition>();
            m_exitTweens = m_tweenTransitionExitController.GetComponentsInChildren<TweenPosition>();
            m_tweenTransitionEnterController.SetActive(false);
            m_tweenTransitionExitController.SetActive(false);
        }

        if (m_screenCollider != null)
            m_screenCollider.SetActive(false);

        m_audioTriggerOpen = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>("screenTransitionOpen", true);
        m_audioTriggerClose = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>("screenTransitionClose", true);
    }

    public void UseManualStartEnterTrigger()
    {
    }

    /// <summary>
    /// Rewinding and re-enabling each tween makes it play from the start the next time its
    /// controller is switched on.
    /// </summary>
    private void ResetExitTweens()
    {
        for (int i = 0; i < m_exitTweens.Length; ++i)
        {
            m_exitTweens[i].ResetToBeginning();
            m_exitTweens[i].enabled = true;
        }
    }

    private void ResetEnterTweens()
    {
        for (int i = 0; i < m_enterTweens.Length; ++i)
        {
            m_enterTweens[i].ResetToBeginning();
            m_enterTweens[i].enabled = true;
        }
    }

    public void RestoreAutomaticWipeTriggers()
    {
    }

    public TransitionManager.AsyncLoadOp StartEnter()
    {
        // This only marks the monitor as ready. The enter wipe starts once Update reaches Hold, so
        // calling it early delays entry until the exit wipe has finished.
        readyForEnter = true;
        animatingOperation.isDone = false;
        return animatingOperation;
    }

    public TransitionManager.AsyncLoadOp StartExit()
    {
		// Switched on here and off again at the end of DoneEnteringScreen.
		if (null != m_transitionWipeAnimation)
			m_transitionWipeAnimation.gameObject.SetActive (true);
        if (!Application.loadedLevelName.Equals("transition_screen") && TransitionsEnabled)
        {
            if (shouldShowLoadingScreen && m_loadingScreen != null && !m_loadingScreen.activeSelf)
            {
                // Background loading runs at low priority while the loading screen is pending;
                // DoneEnteringScreen restores Normal.
                Application.backgroundLoadingPriority = ThreadPriority.Low;
                // The setup callback is paired with a check that the GameManager's current screen
                // has this exact name.
                StartCoroutine(Coroutines.WaitForCondition(() =>
                {
                    return Singleton<GameManager>.Instance.CurrentScreen() == "1. prototype_level";
                }, () =>
                {
                    m_precalculateGameplayFont.PrecalculateFontSizes();
                    SetupLoadingScreen();  
                    m_loadingScreen.SetActive(true);
                    StartCoroutine(SwitchLoadingIconColor());
                }));
            }
            // Update picks this up on its next frame, so the wipe starts one frame after the call.
            m_wipeState = WipeState.ExitScreen;
        }
        animatingOperation.isDone = false;
        return animatingOperation;
    }

    public void OnDisable()
    {
        // Disabling drops any wipe in progress. On the first Update after re-enabling, Off hides
        // the controllers and marks the operation done.
        m_wipeState = WipeState.Off;
    }

    private void DoneEnteringScreen()
    {
        if(m_screenCollider != null)
        {
            m_screenCollider.SetActive(false);
        }
		
        // The loading screen stays up until the enter wipe ends. Clearing the flag means each
        // transition must request it again.
        if (shouldShowLoadingScreen && m_loadingScreen != null)
        {
            Application.backgroundLoadingPriority = ThreadPriority.Normal;
            m_loadingScreen.SetActive(false);
            shouldShowLoadingScreen = false;
        }
        // Music queued during the transition starts only once the screen is uncovered.
        if (Singleton<Audio.AudioManager>.Instance != null && Singleton<Audio.AudioManager>.Instance.IsMusicPending())
        {
            Singleton<Audio.AudioManager>.Instance.PlayMusicPlaylist();			
        }
		
		if (null != m_transitionWipeAnimation)
			m_transitionWipeAnimation.gameObject.SetActive (false);
    }

    void Update()
    {
        if (m_transitionWipeCamera == null)
        {
            animatingOperation.isDone = true;
            return;
        }

        switch (m_wipeState)
        {
            // Off runs every idle frame: it keeps the controllers hidden, rewinds their tweens and
            // keeps the operation marked done.
            case WipeState.Off:
                if (null != m_tweenTransitionEnterController)
                {
                    m_tweenTransitionEnterController.SetActive(false);
                    ResetEnterTweens();
                }
                if (null != m_tweenTransitionExitController)
                {
                    m_tweenTransitionExitController.SetActive(false);
                    ResetExitTweens();
                }

                m_transitionWipeCamera.enabled = false;
                readyForEnter = false;
                animatingOperation.isDone = true;
                if(m_screenCollider != null)
                {
                    m_screenCollider.SetActive(false);
                }                
                break;

            case WipeState.EnterScreen:
                m_transitionWipeCamera.enabled = true;
                if (null != m_transitionWipeAnimation)
                {
                    // With tweens, the enter controller was already switched on in Hold, so only
                    // the exit group is hidden here.
                    m_transitionWipeAnimation.Play("wipe_transition_enter");
                }
                else if (null != m_tweenTransitionExitController)
                {
                    m_tweenTransitionExitController.SetActive(false);
                }

                m_wipeState = WipeState.Entering;
                Singleton<Audio.AudioManager>.Instance.PlaySFX(m_audioTriggerOpen, Singleton<GameManager>.Instance.transform);
                break;

            case WipeState.Entering:
                if (null != m_transitionWipeAnimation)
                {
                    if (!m_transitionWipeAnimation.IsPlaying("wipe_transition_enter"))
                    {
                        m_wipeState = WipeState.Off;
                        DoneEnteringScreen();
                    }
                }
                else if (null != m_tweenTransitionEnterController)
                {
                    // Entering ends only when every enter tween has reached a tweenFactor of 1.
                    bool allEnterDone = true;
                    for (int i = 0; i < m_enterTweens.Length;++i )
                    {
                        if(m_enterTweens[i].tweenFactor < 1.0f)
                        {
                            allEnterDone = false;
                        }
                    }

                    if(allEnterDone)
                    {
                        m_wipeState = WipeState.Off;
                        DoneEnteringScreen();
                    }

                }
                break;

            case WipeState.ExitScreen:
                m_transitionWipeCamera.enabled = true;
                if (m_screenCollider != null)
                {
                    // The collider is shown while the screen is covered and is hidden again in Off
                    // and in DoneEnteringScreen.
                    m_screenCollider.SetActive(true);
                }
                if (null != m_transitionWipeAnimation)
                {
                    m_transitionWipeAnimation.Play("wipe_transition_exit");
                }
                else if (null != m_tweenTransitionExitController)
                {
                    m_tweenTransitionExitController.SetActive(true);
                }

                m_wipeState = WipeState.Exiting;
                Singleton<Audio.AudioManager>.Instance.PlaySFX(m_audioTriggerClose, Singleton<GameManager>.Instance.transform);
                break;

            case WipeState.Exiting:
                bool allDone = false;
                if (null != m_transitionWipeAnimation)
                {
                    if (!m_transitionWipeAnimation.IsPlaying("wipe_transition_exit"))
                    {
                        allDone = true;
                    }
                }
                else if (null != m_tweenTransitionExitController)
                {
                    allDone = true;
                    // Example: factors 1, 1 and 0.6 leave allDone false, so the state stays
                    // Exiting for another frame.
                    for(int i=0;i<m_exitTweens.Length;++i)
                    {
                        if (m_exitTweens[i].tweenFactor < 1.0f)
                        {
                            allDone = false;
                        }
                    }
                }

                if (allDone)
                {
                    // The screen is fully covered from this point.
                    m_wipeState = WipeState.Hold;
                }
                break;

            case WipeState.Hold:
				// If StartEnter was already called, the enter controller is switched on and the
				// enter wipe begins. Otherwise the operation is marked done, so the caller knows
				// the screen is covered and can proceed.
				if(readyForEnter){
                m_wipeState = WipeState.EnterScreen;
                if (null != m_tweenTransitionEnterController)
                {
                    m_tweenTransitionEnterController.SetActive(true);
                }}
                else
                animatingOperation.isDone = true;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Fills the icon by 0.01 per step and wraps to 0 at full. About 100 steps make one sweep of at
    /// least 1 s, and longer when frames last more than 0.01 s. It stops once the loading screen is
    /// hidden.
    /// </summary>
    IEnumerator SwitchLoadingIconColor()
    {
        if (m_loadingIcon != null)
        {
            UISprite spriteToChange = m_loadingIcon.GetComponent<UISprite>();

            while (m_loadingScreen.activeSelf)
            {
                if(spriteToChange.fillAmount >= 1)
                {
                    spriteToChange.fillAmount = 0;
                }
                spriteToChange.fillAmount += 0.01f;
                yield return new WaitForSeconds(0.01f);
            }
        }
        yield return null;
    }
}

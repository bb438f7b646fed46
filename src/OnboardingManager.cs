
/*
 * Drives onboarding sequences defined as rules objects tagged onboarding. Each definition becomes
 * an OnboardingInstance with its own RulesMixin, and an index maps every event name those rules
 * handle to the instances listening for it. Game code, screen push and pop, scene loads and
 * completion itself raise named events through RunRuleEventOnChallenges, which only unfinished
 * instances act on. Completed onboarding names and one-time events live in
 * OnboardingPersistentData, saved to Onboarding.dat through PersistenceManager on scene unload,
 * pause and quit. The manager also tracks UI element names that should sparkle or are locked, and
 * notifies registered delegates when these change. Initialize must run before events are raised.
 */
using TalviNia;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Rules;
using online.client.bootstrap;
using Utilities;
using common.x;

/// <summary>
/// Pairs one onboarding definition with a private RulesMixin holding only that definition, so each
/// sequence keeps separate rule state.
/// </summary>
public class OnboardingInstance
{
    public Rules.Object OnboardingDefinition;
    public RulesMixin rm;
    public bool     Completed = false;

    public OnboardingInstance(Rules.Object objDefinition)
    {
        OnboardingDefinition = objDefinition;
        rm                   = new RulesMixin(new XDictionary<int, float>(16, 1.4));
        rm.ObjectDefinitions.Add(objDefinition);
        Completed = false;
    }

    public void ApplyRulesEvent(string eventName)
    {
        // Events are dropped once Completed is set, so a finished sequence stops reacting without
        // being removed from the manager.
        if(!(Completed))
            rm.OnEvent(eventName, this, this);
    }
}

public class OnboardingManager : Singleton<OnboardingManager>, ISparkleManager, TransitionListener
{
    /// <summary>
    /// Built in InitOnboardingData and null until then, which RunRuleEventOnChallenges checks for.
    /// </summary>
    private Dictionary<string, List<OnboardingInstance>>    _onboardingInstanceDictionary;

    private List<OnboardingInstance>                        _onboardingInstances        = new List<OnboardingInstance>();

    public OnboardingPersistentData                         _onboardingSaveData;

    List<string>                                            _sparkleUI                    = new List<string>();
    List<string>                                            _lockedUI                     = new List<string>();

    Dictionary<string, List<UISparkle.OnUISparkleDelegate>> onUISparkleDelegate           = new Dictionary<string, List<UISparkle.OnUISparkleDelegate>>();
    /// <summary>
    /// Both start as empty lambdas, so invoking them never meets a null delegate, even after every
    /// listener has deregistered.
    /// </summary>
    private OnUIUnlockedDelegate                            onUIUnlockedDelegate          = () => {};
    private OnUIUnlockedDelegate                            onUILockDelegate              = () => { };

    public List<string>                                     CompletedOnboardingNames
    {
        get { return _onboardingSaveData.CompletedOnboarding; }
    }

    public List<string>                                             oneTimeEvents
    {
        get { return _onboardingSaveData._oneTimeEvents; }
    }
    
    public List<string>                                             SparkleUIElements
    {
        get { return _sparkleUI;}
    }

    public List<string>                                             LockedUIElements
    {
        get { return _lockedUI;}
    }

    #region delegates

    public delegate void OnUIUnlockedDelegate();

    #endregion 

    void Start ()
    {
        // Screen push and pop are turned into rules events; OnDestroy removes the same handlers.
        ScreenManager.Instance.ScreenPushed += HandleScreenPushed;
        ScreenManager.Instance.ScreenPopped += HandleScreenPopped;
    }

    void OnDestroy()
    {
        ScreenManager.Instance.ScreenPushed -= HandleScreenPushed;
        ScreenManager.Instance.ScreenPopped -= HandleScreenPopped;
    }
    
    void Update()
    {
        // Every instance, completed or not, has its rules ticked with the frame time; len is read
        // once before the loop.
        for(int i = 0, len = _onboardingInstances.Count; i < len; i++)
        {
            OnboardingInstance oi = _onboardingInstances[i];
            oi.rm.Update(Time.deltaTime);
        }
    }

    private void InitOnboardingData()
    {
        _onboardingInstanceDictionary   = new Dictionary<string, List<OnboardingInstance>>();
        _onboardingInstances.Clear();
        Rules.Object[] onboardingDefinitions  = RulesHelper.GetRulesObjectWithTag("onboarding");

        foreach(Rules.Object objDefinition in onboardingDefinitions)
        {
            OnboardingInstance oi = new OnboardingInstance(objDefinition);
            _onboardingInstances.Add(oi);
            // An instance is added under each event name its rules handle, so one instance can sit
            // under several keys and one key can hold several instances.
            foreach(var eventName in objDefinition.ruleList.rulesByEventName.Keys)
            {
                if(!_onboardingInstanceDictionary.ContainsKey(eventName))
                {
                    _onboardingInstanceDictionary.Add(eventName, new List<OnboardingInstance>());
                }

                _onboardingInstanceDictionary[eventName].Add(oi);
            }
        }

        // Replaces the save data with an empty object. Completions are gone until Load fills it
        // again, which is how ResetPersistentData clears progress, since the new instances also
        // start uncompleted.
        _onboardingSaveData = new OnboardingPersistentData();
    }

    //
    // Manager overrides
    //
    public void Initialize()
    {
        // Order matters: InitOnboardingData creates the save object that Load fills (Load skips a
        // null one), and ProcessCompletedOnboarding needs the loaded names.
        GameManager.Instance.RegisterInterface("ISparkleManager", this);
        InitOnboardingData();
        Load();

        ProcessCompletedOnboarding();
        TransitionManager.Instance.Register(this);
        GameManager.Instance.ClearSavedData += clearSavedData;

        // SPARKLE and UNSPARKLE variables in decoded strings show or hide a sparkle by name
        // through the two delegates below.
        StringVariableDecoder.RegisterVariableDelegate("SPARKLE"  , SparkleDelegate);
        StringVariableDecoder.RegisterVariableDelegate("UNSPARKLE", UnsparkleDelegate);
    }

    private void ProcessCompletedOnboarding()
    {
        foreach(OnboardingInstance oi in _onboardingInstances)
        {                        
            // Matching is by the definition's name, the same string CompleteOnboarding stores.
            if(_onboardingSaveData.CompletedOnboarding.Contains(oi.OnboardingDefinition.name))
            {
                oi.Completed = true;
            }
        }
    }

  
    public void CompleteOnboarding(string onboardingName)
    {
        // An already-completed name does nothing, and a name with no matching instance is never
        // stored.
        if(!_onboardingSaveData.CompletedOnboarding.Contains(onboardingName))
        {                        
            for(int c = 0; c < _onboardingInstances.Count; c++)
            {
                OnboardingInstance oi = _onboardingInstances[c];

                if(onboardingName.Equals(oi.OnboardingDefinition.name))
                {
                    oi.Completed = true;
                    _onboardingSaveData.CompletedOnboarding.Add(onboardingName);
                    // Fired after Completed is set, so the instance just finished ignores its own
                    // onboardingCompleted event while other unfinished ones receive it.
                    RunRuleEventOnChallenges("onboardingCompleted");

                    CarnageLeanplum.OnboardingEvent(onboardingName);
                }
            }
        }
    }

    public void ResetOnboarding(string onboardingName)
    {
        // Clears the saved name and reopens matching instances; nothing is saved here, so the
        // change lasts only if Save runs later.
        if(_onboardingSaveData.CompletedOnboarding.Contains(onboardingName))
        {
            _onboardingSaveData.CompletedOnboarding.Remove(onboardingName);
        }

        for(int c = 0; c < _onboardingInstances.Count; c++)
        {
            OnboardingInstance oi = _onboardingInstances[c];

            if(onboardingName.Equals(oi.OnboardingDefinition.name))
            {
                oi.Completed = false;
            }
        }
    }

    public void CompleteOnboarding(Rules.Object onboardingDefinition)
    {
         CompleteOnboarding(onboardingDefinition.name);        
    }

    public void CompleteOnboarding(OnboardingInstance oi)
    {
        CompleteOnboarding(oi.OnboardingDefinition.name);
    }

    public void RunRuleEventOnChallenges(string eventName)
    {
        // Does nothing before InitOnboardingData has run, or when no instance handles the event.
        if(_onboardingInstanceDictionary != null && _onboardingInstanceDictionary.ContainsKey(eventName))
        {
            for(int c = 0; c < _onboardingInstanceDictionary[eventName].Count; c++)
            {
                _onboardingInstanceDictionary[eventName][c].ApplyRulesEvent(eventName);
            }
        }
    }

    public void RunSceneChangeEvent()
    {
        RunRuleEventOnChallenges("sceneChange");
    }

    public void RunRangeButtonEvent()
    {
        RunRuleEventOnChallenges("rangeButtonPress");
    }

    public void RunMeleeButtonEvent ()
    {
        RunRuleEventOnChallenges ("meleeButtonPress");
    }

    public void RunJumpButtonEvent ()
    {
        RunRuleEventOnChallenges ("jumpButtonPress");
    }

    public void RunLocomotionButtonEvent ()
    {
        RunRuleEventOnChallenges ("locomotionButtonPress");
    }

    public void RunBlockButtonEvent ()
    {
        RunRuleEventOnChallenges ("blockButtonPress");
    }

    public void RunLevelQuitEvent()
    {
        RunRuleEventOnChallenges("levelQuit");
    }

    public void RunGearPurchasedEvent()
    {
        RunRuleEventOnChallenges("gearPurchased");
    }

    public void RunGearEquippedEvent()
    {
        RunRuleEventOnChallenges("gearEquipped");
    }

    public void RunPurchaseableGearSelectedEvent()
    {
        RunRuleEventOnChallenges("purchaseableGearSelected");
    }

    public void RunMeleeWeaponChargingEvent()
    {
        RunRuleEventOnChallenges("meleeWeaponCharging");
    }

    public void RunMeleeWeaponChargedEvent()
    {
        RunRuleEventOnChallenges("meleeWeaponCharged");
    }

    public void RunItemUpgradeFinishedEvent()
    {
        RunRuleEventOnChallenges("upgradeComplete");
    }

    public void RunTutorialPopupClosed()
    {
        RunRuleEventOnChallenges("tutorialPopupClosed");
    }

    public void RunMissionSelectedOpen()
    {
        RunRuleEventOnChallenges("missionSelectedPopup");
    }

    public void RunMissionChallengeSelected()
    {
        RunRuleEventOnChallenges("missionChallengeSelected");
    }

    public void RunOpenSupplyCacheEvent()
    {
        RunRuleEventOnChallenges("cacheOpened");
    }
    
    public void RunLevelCompleteEvent()
    {
        RunRuleEventOnChallenges("levelComplete");
    }
    
    public void KilledEnemyEvent()
    {
        RunRuleEventOnChallenges("EnemyKilled");
    }    

    public void EliteEnemyTreasureObtained()
    {
        RunRuleEventOnChallenges("eliteEnemyTreasureObtained");
    }    

    void HandleScreenPushed()
    {
        // The event name is the top screen type's full name followed by OpenEvent, so rules must
        // use that exact string; HandleScreenPopped builds CloseEvent names from the popped screen
        // the same way.
        string pushedScreen = ScreenManager.Instance.GetTopScreen().GetType().ToString() + "OpenEvent";
        RunRuleEventOnChallenges(pushedScreen);
    }

    void HandleScreenPopped(UIScreen screen)
    {
        string poppedScreen = screen.GetType().ToString() + "CloseEvent";
        RunRuleEventOnChallenges(poppedScreen);
    }

    public void RegisterUISparkleDelegate(string name, UISparkle.OnUISparkleDelegate updateDelegate)
    {
        // Several delegates may share one name, and registering the same delegate twice adds it
        // twice.
        if(!onUISparkleDelegate.ContainsKey(name))
            onUISparkleDelegate.Add(name, new List<UISparkle.OnUISparkleDelegate>(1));
        onUISparkleDelegate[name].Add(updateDelegate);
    }

    public void DeregisterUISparkleDelegate(string name, UISparkle.OnUISparkleDelegate function)
    {
        if(onUISparkleDelegate.ContainsKey(name))
            onUISparkleDelegate[name].Remove(function);
    }

    public bool SparkleTest(string name)
    {
        return _sparkleUI.Contains(name);
    }
    public void SparkleUI(string UIElementName, bool show, int index)
    {
        if(show)
        {
            // Showing keeps each name once in the list and hiding removes it if present;
            // registered delegates for the name are called with show and index either way.
            if(!_sparkleUI.Contains(UIElementName))
                _sparkleUI.Add(UIElementName);
        }
        else
        {
            _sparkleUI.Remove(UIElementName);
        }

        if(onUISparkleDelegate.ContainsKey(UIElementName))
        {
            List<UISparkle.OnUISparkleDelegate> uiDelegates = onUISparkleDelegate[UIElementName];
            for(int i = 0, len = uiDelegates.Count; i < len; i++)
            {
                uiDelegates[i](show, index);
            }
        }
    }

    public string SparkleDelegate(string sparkleName)
    {
        // Both decoder delegates always pass index 0 and return an empty string.
        string args = string.Empty;
        SparkleUI(sparkleName, true, 0);
        return args;
    }

    public string UnsparkleDelegate(string sparkleName)
    {
        string args = string.Empty;
        SparkleUI(sparkleName, false, 0);
        return args;
    }

    public void RegisterUIUnlockedDelegate(OnUIUnlockedDelegate updateDelegate)
    {
        onUIUnlockedDelegate += updateDelegate;
    }

    public void DeregisterUIUnlockedDelegate(OnUIUnlockedDelegate updateDelegate)
    {
        onUIUnlockedDelegate -= updateDelegate;
    }

    public void RegisterUILockDelegate(OnUIUnlockedDelegate updateDelegate)
    {
        onUILockDelegate += updateDelegate;
    }

    public void DeregisterUILockDelegate(OnUIUnlockedDelegate updateDelegate)
    {
        onUILockDelegate -= updateDelegate;
    }

    public void UnlockUI(string UIElementName)
    {
        // The list changes at once, but listeners are told at the end of the frame through a
        // coroutine and receive no element name, so they must read LockedUIElements.
        if(_lockedUI.Contains(UIElementName))
            _lockedUI.Remove(UIElementName);
        StartCoroutine(DelayUnlockedDelegate());
    }

    public void LockUI(string UIElementName)
    {
        // Locking an already locked name leaves the list unchanged, but the lock delegate still
        // fires.
        if(!_lockedUI.Contains(UIElementName))
                _lockedUI.Add(UIElementName);
        StartCoroutine(DelayLockedDelegate());
    }

    public IEnumerator DelayLockedDelegate()
    {
        yield return new WaitForEndOfFrame();
        onUILockDelegate();
    }

    public IEnumerator DelayUnlockedDelegate()
    {
        yield return new WaitForEndOfFrame();
        onUIUnlockedDelegate();
    }

    public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
    {
        // Saves on every scene unload and asks the transition manager for no async work.
        Save();
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
    {
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
    {
        // Scene changes reach onboarding rules once the loading scene completes.
        RunSceneChangeEvent();
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    private void clearSavedData()
    {
        ResetPersistentData();
    }
    
    //
    // PersistenceManager functions
    //
    public void Save()
    {
        if(_onboardingSaveData != null)
        {
            string path = PersistenceManager.Instance.GetPath();
            // Written asynchronously with an empty completion handler; Load instead reads
            // synchronously into the existing object rather than replacing it.
            PersistenceManager.Instance.SaveObjectAsync(path + "Onboarding.dat", _onboardingSaveData, OnCompleteHandler);
        }
    }

    public void Load()
    {
        if(_onboardingSaveData != null)
        {
            string path = PersistenceManager.Instance.GetPath();
            PersistenceManager.Instance.LoadObject(path + "Onboarding.dat", _onboardingSaveData);
        }
    }

    public void OnCompleteHandler()
    {
    }

    public void ResetPersistentData()
    {
        InitOnboardingData();
    }

    public void OnApplicationQuit()
    {
        Save();
        PersistenceManager.Instance.SaveCachedData();
    }
    //-----------------------------------------------------------------------
    public void OnApplicationPause(bool pauseStatus)
    {
        // Saves only when the app goes into pause, not on resume.
        if(pauseStatus)
        {
            Save();
            PersistenceManager.Instance.SaveCachedData();
        }
    }

    public class OnboardingPersistentData : PersistenceManager.IPersistentDataObject
    {
        public List<string> CompletedOnboarding = new List<string>();
        public List<string> _oneTimeEvents = new List<string>();

        /// <summary>
        /// Each key is optional: a missing key leaves its list as it was, while a present one
        /// replaces the list with the stored array's entries cast to string.
        /// </summary>
        public void OnLoadPersistentData(object data, int version)
        {
            Dictionary<string, object> d = (data as Dictionary<string, object>);

            object o;

            if(d.TryGetValue("CompletedOnboarding", out o))
            {
                CompletedOnboarding.Clear();
                foreach(object s in (o as object[]))
                {
                    CompletedOnboarding.Add(s as string);
                }
            }

            if(d.TryGetValue("_oneTimeEvents", out o))
            {
                _oneTimeEvents.Clear();

                foreach(object s in(o as object[]))
                {
                    _oneTimeEvents.Add(s as string);
                }
            }
        }
    }
}

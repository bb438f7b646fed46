/*
 * Gates an action behind a pending window and a cooldown, showing one of three state elements and
 * a countdown label. AttemptInvokeCooldown moves Available to Processing and fires
 * OnAttemptInvoke. The protected OnInvokeSuccessful or OnInvokeFailed then end Processing, or
 * Update returns to Available after m_pendingTimeLimit seconds. Success stamps the cooldown and
 * shows Unavailable until Update sees it end. Failure also stamps the cooldown but returns to
 * Available at once. All timing uses DateTime.UtcNow stamps, not frame time.
 */
using System;
using UnityEngine;
using Utilities;

public class CooldownWidget : ModuleContext
{
    //STATES
    #region INSPECTOR
    public bool m_attemptInvokeOnAwake = false;
    #endregion

    #region DELEGATES
    /// <summary>
    /// Each delegate starts as an empty lambda, so it can be invoked without a null check and
    /// handlers can be added with +=.
    /// </summary>
    public Action OnAttemptInvoke = () => { };

    public Action OnSuccess = () => { };
    public Action OnFail = () => { }; //Invoke returned false
    public Action OnFailCooldown = () => { }; //Call InvokeCooldown with InCooldown() == true;

    public Action OnPendingExpired = () => { };
    #endregion

    #region DATA
    public float m_cooldownTime = 1.0f;
    public float m_pendingTimeLimit = 5.0f;

    DateTime m_pendingTimeStamp;

    protected DateTime m_cooldownTimeStamp;

    System.Text.StringBuilder m_stringBuilder = new System.Text.StringBuilder(64);
    #endregion
    /// <summary>
    /// None is the starting value of m_currentState, so the first SetState call in Awake always
    /// takes effect.
    /// </summary>
    public enum State
    {
        None = 0x00,
        Available,
        Unavailable,
        Processing
    }

    State m_currentState;

    //VIEW
    #region View

    UILabel m_timerLabel;

    const string AVAILABLE = "AvailableState";
    const string UNAVAILABLE = "UnavailableState";
    const string PROCESSING = "ProcessingState";
    const string TIMER = "Timer";

    #endregion
    public override void Awake()
    {
        base.Awake();

        //grab references
        GameObject timer = GetElement(TIMER, true);
        if (timer != null)
        {
            m_timerLabel = timer.GetComponent<UILabel>();
        }

        //default state is OnAvailable
        if (InCooldown())
        {
            // m_cooldownTimeStamp defaults to DateTime's minimum value, so a fresh widget starts
            // Available unless the stamp was set earlier.
            SetState(State.Unavailable);
        }
        else
        {
            SetState(State.Available);
        }

        // If the widget is still in cooldown, this auto-invoke fires OnFailCooldown instead.
        if (m_attemptInvokeOnAwake)
        {
            AttemptInvokeCooldown();
        }
    }

    public virtual void Update()
    {
        if (m_currentState == State.Unavailable && !InCooldown())
        {
            SetState(State.Available);
        }

        if (m_currentState == State.Processing)
        {
            double timeSinceStamp = (DateTime.UtcNow - m_pendingTimeStamp).TotalSeconds;

            double timeLeft = m_pendingTimeLimit - timeSinceStamp;

            // With a 5 s limit and a stamp 5.2 s old, timeLeft is -0.2, so the widget returns to
            // Available without starting a cooldown.
            if (timeLeft <= 0)
            {
                OnPendingExpire();
            }
        }

        //Update Widgets
        if (m_timerLabel != null && m_timerLabel.gameObject.activeInHierarchy)
        {
            string remainingStr = string.Empty;
            if (InCooldown())
            {
                int secs, days, hours, mins;
                Utilities.TimeHelper.GetTimeFormat(GetCooldownTimeRemaining(), out secs, out days, out hours, out mins, out remainingStr, m_stringBuilder);
            }

            m_timerLabel.text = remainingStr;
        }
    }

    void SetState(State state)
    {
        if (state != m_currentState)
        {
            m_currentState = state;

            // All three elements are hidden first, so at most one is active after the switch.
            SetElementActive(AVAILABLE, false);
            SetElementActive(UNAVAILABLE, false);
            SetElementActive(PROCESSING, false);

            switch (state)
            {
                case State.Available:
                    SetElementActive(AVAILABLE, true);
                    break;

                case State.Unavailable:
                    SetElementActive(UNAVAILABLE, true);
                    break;
                case State.Processing:
                    SetElementActive(PROCESSING, true);
                    break;
            }
        }
    }

    public bool InCooldown()
    {
        // With a 1.0 s cooldown stamped 0.3 s ago, this returns true; once 1.0 s has passed, it
        // returns false.
        double timeSinceStamp = (DateTime.UtcNow - m_cooldownTimeStamp).TotalSeconds;

        if (timeSinceStamp >= m_cooldownTime)
        {
            return false;
        }

        return true;
    }

    public bool AttemptInvokeCooldown()
    {
        if (m_currentState != State.Processing && !InCooldown())
        {
            SetState(State.Processing);
            // The pending stamp is set before OnInvoke runs, so the expiry window also covers any
            // time spent in the handlers.
            RefreshPendingTime();
            OnInvoke();

            return true;
        }
        else
        {
            OnInvokeCooldownFailed();

            return false;
        }
    }

    protected virtual void OnInvoke()
    {
        OnAttemptInvoke();
    }

    protected virtual void OnInvokeCooldownFailed()
    {
        OnFailCooldown();
    }

    protected virtual void OnInvokeSuccessful()
    {
        // A success that arrives after the pending window has expired finds the state already
        // Available and is ignored.
        if (m_currentState == State.Processing)
        {
            RefreshCooldown();
            OnSuccess();

            SetState(State.Unavailable);
        }
    }

    protected virtual void OnInvokeFailed()
    {
        // There is no state check here, so the widget shows Available while the new cooldown still
        // makes AttemptInvokeCooldown fail until it ends.
        RefreshCooldown();
        OnFail();

        SetState(State.Available);
    }

    protected virtual void OnPendingExpire()
    {
        SetState(State.Available);

        OnPendingExpired();
    }

    void RefreshCooldown()
    {
        SetCooldownTimeStamp(DateTime.UtcNow);
    }

    protected void SetCooldownTimeStamp(System.DateTime timeStamp)
    {

        m_cooldownTimeStamp = timeStamp;
    }

    public double GetCooldownTimeRemaining()
    {
        double timeSinceStamp = (DateTime.UtcNow - m_cooldownTimeStamp).TotalSeconds;

        // The result goes negative once the cooldown has passed; Update only formats it while
        // InCooldown is true.
        return (m_cooldownTime - timeSinceStamp);
    }

    void RefreshPendingTime()
    {
        m_pendingTimeStamp = DateTime.UtcNow;
    }
}

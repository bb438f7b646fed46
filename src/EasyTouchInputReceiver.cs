/*
 * Turns EasyTouch gesture callbacks into ControlEvents and forwards each one to the handler that
 * gameplay has put in the GameplayActions slot for that event, passing optional data and the raw
 * Gesture. OnEnable subscribes to one-finger and two-finger EasyTouch events, and OnDisable and
 * OnDestroy unsubscribe them. Every handler ends in ProcessControlEvent, which drops the event
 * while input is disabled or the slot is empty. Once registered through Initialize as a
 * TransitionListener, it wipes all slots when a scene unloads, so gameplay must reassign its
 * handlers after each load. EnableEasyTouch builds the EasyTouch object once and points it at the
 * NGUI camera so that UI touches stay with NGUI.
 */
using UnityEngine;

public enum ControlEvents
{
    SWIPE = 0,
    SWIPE_UP,
    SWIPE_DOWN,
    SWIPE_LEFT,
    SWIPE_RIGHT,
    SWIPE_OTHER,
    TAP_RIGHT,
    TAP_LEFT,
    TAP_ANYWHERE,
    TOUCH_START,
    TOUCH_RIGHT,
    TOUCH_LEFT,
    TOUCH_DOWN,
    TOUCH_UP,
    TOUCH_LONG_UP,
    DRAG,
    DRAG_END,
    PINCH_IN,
    PINCH_OUT,
    PINCH_END,
    TWIST,
    TWIST_END,
    NONE
};

// This class converts EasyTouch input into the Control Events that will be used in Gameplay mode
public class EasyTouchInputReceiver : Singleton<EasyTouchInputReceiver>, TransitionListener
{
    /// <summary>
    /// The data argument is gesture.position for tap, touch, drag and pinch in/out events, and null
    /// for swipe, drag end, pinch end and twist events.
    /// </summary>
    public delegate void GameplayAction(object data, Gesture gesture);
    /// <summary>
    /// There is one slot per ControlEvents value, indexed by its int value. NONE is the last member
    /// at 22, so NONE + 1 gives 23 slots and every value is a valid index. Delegates are multicast,
    /// so several handlers can share a slot through +=.
    /// </summary>
    public GameplayAction[] GameplayActions = new GameplayAction[(int)ControlEvents.NONE + 1];

    /// <summary>
    /// While this is false, EasyTouch still delivers gestures, but ProcessControlEvent lets none of
    /// them reach GameplayActions.
    /// </summary>
    bool enabled = true;

    /// <summary>
    /// Holds the object created by EnableEasyTouch; once it is non-null, later calls to
    /// EnableEasyTouch create nothing.
    /// </summary>
    GameObject m_easyTouch;

    public void DisableInput()
    {
        enabled = false;
    }

    public void EnableInput()
    {
        enabled = true;
    }

    public void Initialize()
    {
        // The transition manager only calls OnUnloadScene after this registration; without it, the
        // slots would keep handlers from the previous scene.
        Singleton<TransitionManager>.Instance.Register(this);
    }

    public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
    {
        // Replacing the array drops every gameplay handler, so objects from the unloaded scene are
        // no longer called.
        GameplayActions = null;
        GameplayActions = new GameplayAction[(int)ControlEvents.NONE + 1];
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
    {
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
    {
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    /// <summary>
    /// Every += here needs a matching -= in UnsubscribeEvent; otherwise a disable/enable cycle
    /// would subscribe the handler twice and fire it twice.
    /// </summary>
    void OnEnable()
    {
        EasyTouch.On_SimpleTap += On_SimpleTap;

        //Swipe
        EasyTouch.On_Swipe += On_Swipe;
        EasyTouch.On_SwipeEnd += On_SwipeEnd;

        // Touch
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_LongTapEnd += On_LongTouchUp;

        // Drag
        EasyTouch.On_Drag += On_Drag;
        EasyTouch.On_DragEnd += On_DragEnd;

        // Pinch
        EasyTouch.On_PinchIn += On_PinchIn;
        EasyTouch.On_PinchOut += On_PinchOut;
        EasyTouch.On_PinchEnd += On_PinchEnd;

        // Twist
        EasyTouch.On_Twist += On_Twist;
        EasyTouch.On_TwistEnd += On_TwistEnd;
		
		// Two finger Event
		EasyTouch.On_TouchDown2Fingers      += On_TouchDown;
		EasyTouch.On_TouchUp2Fingers        += On_TouchUp;
		
		//Swipe
		EasyTouch.On_Swipe2Fingers += On_Swipe;
		EasyTouch.On_SwipeEnd2Fingers += On_SwipeEnd;
				
		// For some reason the SimpleTap gesture is being sent with 2 fingers instead of one for our game.
		// I don't want to shrink the TapDelay because of potential issues on different devices and speeds, so we'll just send that 2 finger event like it's
		// a single finger touch.
		EasyTouch.On_SimpleTap2Fingers += On_SimpleTap;
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        // Calling UnsubscribeEvent after OnDisable already ran does no harm, because removing a
        // handler that is not subscribed leaves a C# event unchanged.
        UnsubscribeEvent();
    }

    void UnsubscribeEvent()
    {
        EasyTouch.On_SwipeEnd -= On_SwipeEnd;
        EasyTouch.On_Swipe -= On_Swipe;
        EasyTouch.On_SimpleTap -= On_SimpleTap;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_LongTapEnd -= On_LongTouchUp;
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_DragEnd -= On_DragEnd;
        EasyTouch.On_PinchIn -= On_PinchIn;
        EasyTouch.On_PinchOut -= On_PinchOut;
        EasyTouch.On_PinchEnd -= On_PinchEnd;
        EasyTouch.On_Twist -= On_Twist;
        EasyTouch.On_TwistEnd -= On_TwistEnd;
		EasyTouch.On_TouchDown2Fingers		-= On_TouchDown;
		EasyTouch.On_TouchUp2Fingers		-= On_TouchUp;
		EasyTouch.On_Swipe2Fingers			-= On_Swipe;
		EasyTouch.On_SwipeEnd2Fingers		-= On_SwipeEnd;
		EasyTouch.On_SimpleTap2Fingers		-= On_SimpleTap;
    }

    void Start()
    {
    }

    /// <summary>
    /// Only the first call creates and configures EasyTouch; later calls return null, so callers
    /// must keep the first return value. When nguiCam is null, the camera of the first UICamera in
    /// the scene is used instead.
    /// </summary>
    public EasyTouch EnableEasyTouch(Camera nguiCam = null, Camera autoSelectCam = null)
    {
        if (m_easyTouch == null)
        {
            m_easyTouch = new GameObject("EasyTouch");
            EasyTouch easyTouchScript = m_easyTouch.AddComponent<EasyTouch>();

            easyTouchScript.autoSelect = true;
            easyTouchScript.pickableLayers = 1 << LayerMask.NameToLayer("EasyTouch");
            // A touch held for 0.5 s counts as a long tap, and the end of a long tap sends
            // TOUCH_LONG_UP.
            easyTouchScript.longTapTime = 0.5f;

            // tells easytouch not to intercept NGUI gui_elements
            easyTouchScript.enabledNGuiMode = true;
            if (nguiCam == null)
            {
                // If no UICamera exists, or it has no Camera component, only an error is logged
                // and no NGUI camera is added.
                UICamera uiCamera = (UICamera)FindObjectOfType(typeof(UICamera));
                if (uiCamera != null)
                {
                    Camera cam = uiCamera.gameObject.GetComponent<Camera>();
                    if (cam != null)
                    {
                        easyTouchScript.nGUICameras.Add(cam);
                    }
                    else
                    {
                        GARLETORDebug.LogError("nguiCamera is null!!");
                    }
                }
                else
                {
                    GARLETORDebug.LogError("nguiUICamera is null!!");
                }
            }
            else
            {
                easyTouchScript.nGUICameras.Add(nguiCam);
            }

            if (autoSelectCam != null)
            {
                easyTouchScript.easyTouchCamera = autoSelectCam;
            }

            easyTouchScript.nGUILayers = 1 << LayerMask.NameToLayer("Default");

            return easyTouchScript;
        }
        return null;
    }

    void On_Swipe(Gesture gesture)
    {
        // Sent on every swipe update with no data; the swipe direction is only resolved in
        // On_SwipeEnd.
        ProcessControlEvent(ControlEvents.SWIPE, null, gesture);
    }

    void On_SwipeEnd(Gesture gesture)
    {
        if (!enabled)
        {
            return;
        }

        // NONE means "no mapping", so only the five swipe types listed below produce an event.
        ControlEvents controlEvent = ControlEvents.NONE;

        switch (gesture.swipe)
        {
            case EasyTouch.SwipeType.Up:
                controlEvent = ControlEvents.SWIPE_UP;
                break;
            case EasyTouch.SwipeType.Down:
                controlEvent = ControlEvents.SWIPE_DOWN;
                break;
            case EasyTouch.SwipeType.Left:
                controlEvent = ControlEvents.SWIPE_LEFT;
                break;
            case EasyTouch.SwipeType.Right:
                controlEvent = ControlEvents.SWIPE_RIGHT;
                break;
            case EasyTouch.SwipeType.Other:
                controlEvent = ControlEvents.SWIPE_OTHER;
                break;
        }

        // the final check on the control event in case other movement types are added later
        if (controlEvent != ControlEvents.NONE)
        {
            ProcessControlEvent(controlEvent, null, gesture);
        }
    }

    void On_SimpleTap(Gesture gesture)
    {
        // Splits the screen at its horizontal middle. With Screen.width 1080, a tap at x 700 sends
        // TAP_RIGHT and a tap at x 300 sends TAP_LEFT, while a tap at exactly 540 sends neither.
        // TAP_ANYWHERE always follows the side event.
        if (gesture.position.x > Screen.width * 0.5f)
        {
            ProcessControlEvent(ControlEvents.TAP_RIGHT, gesture.position, gesture);
        }
        else if (gesture.position.x < Screen.width * 0.5f)
        {
            ProcessControlEvent(ControlEvents.TAP_LEFT, gesture.position, gesture);
        }

        ProcessControlEvent(ControlEvents.TAP_ANYWHERE, gesture.position, gesture);
    }

    void On_TouchStart(Gesture gesture)
    {
        // Uses the same split as taps: the side event goes first, then TOUCH_START is sent for
        // every touch.
        if (gesture.position.x > Screen.width * 0.5f)
        {
            ProcessControlEvent(ControlEvents.TOUCH_RIGHT, gesture.position, gesture);
        }
        else if (gesture.position.x < Screen.width * 0.5f)
        {
            ProcessControlEvent(ControlEvents.TOUCH_LEFT, gesture.position, gesture);
        }

        ProcessControlEvent(ControlEvents.TOUCH_START, gesture.position, gesture);
    }

    void On_TouchDown(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.TOUCH_DOWN, gesture.position, gesture);
    }

    void On_TouchUp(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.TOUCH_UP, gesture.position, gesture);
    }

    void On_LongTouchUp(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.TOUCH_LONG_UP, gesture.position, gesture);	
    }

    void On_Drag(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.DRAG, gesture.position, gesture);
    }

    void On_DragEnd(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.DRAG_END, null, gesture);
    }

    void On_PinchIn(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.PINCH_IN, gesture.position, gesture);
    }

    void On_PinchOut(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.PINCH_OUT, gesture.position, gesture);
    }

    void On_PinchEnd(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.PINCH_END, null, gesture);
    }

    void On_Twist(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.TWIST, null, gesture);
    }

    void On_TwistEnd(Gesture gesture)
    {
        ProcessControlEvent(ControlEvents.TWIST_END, null, gesture);
    }

    private void ProcessControlEvent(ControlEvents ce, object data, Gesture gesture)
    {
        if (!enabled)
        {
            return;
        }
        // An empty slot means no gameplay code listens for this event, so it is skipped instead of
        // invoked.
        if (GameplayActions[(int)ce] != null)
        {
            GameplayActions[(int)ce](data, gesture);
        }
    }
}

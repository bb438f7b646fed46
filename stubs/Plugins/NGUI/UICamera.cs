// Stand-in for NGUI, written for this project from its callers: not the library's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI's event camera. Of the devices it reads the keyboard: an arrow key pressed goes to the
/// selected object as OnKey, and Return presses the selected object and releases it when let go.
/// Other events reach objects through Notify and ProcessTouch, which the game's gamepad scripts
/// (and a host or a test) call, and are sent to the object's components as messages (OnPress,
/// OnClick, OnKey, OnSelect, OnHover).
/// </summary>
public class UICamera : MonoBehaviour
{
    public enum ControlScheme
    {
        Mouse,
        Touch,
        Controller,
    }

    public enum EventType
    {
        World_3D,
        UI_3D,
        World_2D,
        UI_2D,
    }

    /// <summary>
    /// A pointer: what it is over now, what it was over before, and what it pressed.
    /// </summary>
    public class MouseOrTouch
    {
        public GameObject current;
        public GameObject last;
        public GameObject pressed;
    }

    public delegate void BoolDelegate(GameObject go, bool state);

    public static BoolDelegate onSelect;
    public static ControlScheme currentScheme = ControlScheme.Mouse;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;
    public static KeyCode currentKey = KeyCode.None;
    public static MouseOrTouch controller = new MouseOrTouch();
    public static GameObject hoveredObject;

    /// <summary>
    /// True while the selected object is a text input.
    /// </summary>
    public static bool inputHasFocus;

    private static GameObject mSelected;
    private static readonly KeyCode[] mArrowKeys = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };
    private static readonly List<UICamera> mList = new List<UICamera>();

    public EventType eventType = EventType.UI_3D;
    public LayerMask eventReceiverMask = -1;
    public string horizontalAxisName = "Horizontal";
    public string verticalAxisName = "Vertical";

    /// <summary>
    /// Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new one, and
    /// tells onSelect of both.
    /// </summary>
    public static GameObject selectedObject
    {
        get
        {
            return mSelected;
        }
        set
        {
            if (mSelected == value)
            {
                return;
            }
            GameObject old = mSelected;
            mSelected = null;
            if (old != null)
            {
                Notify(old, "OnSelect", false);
                if (onSelect != null)
                {
                    onSelect(old, false);
                }
            }
            mSelected = value;
            inputHasFocus = value != null && value.GetComponent<UIInput>() != null;
            if (value != null)
            {
                Notify(value, "OnSelect", true);
                if (onSelect != null)
                {
                    onSelect(value, true);
                }
            }
        }
    }

    /// <summary>
    /// Sends the event to every component of an active object, as NGUI does.
    /// </summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnEnable()
    {
        mList.Add(this);
    }

    private void OnDisable()
    {
        mList.Remove(this);
    }

    /// <summary>
    /// The first camera enabled reads the keyboard.
    /// </summary>
    private void Update()
    {
        if (mList[0] != this)
        {
            return;
        }
        foreach (KeyCode key in mArrowKeys)
        {
            if (Input.GetKeyDown(key))
            {
                Notify(selectedObject, "OnKey", key);
            }
        }
        bool pressed = Input.GetKeyDown(KeyCode.Return);
        bool released = Input.GetKeyUp(KeyCode.Return);
        if (pressed || released)
        {
            currentKey = KeyCode.Return;
            currentTouch = controller;
            controller.current = selectedObject;
            ProcessTouch(pressed, released);
            currentTouch = null;
            currentKey = KeyCode.None;
        }
    }

    /// <summary>
    /// Presses and/or releases currentTouch on its current object: a press sends OnPress(true)
    /// and selects the object; a release sends OnPress(false), then OnClick if the pointer is
    /// still over the pressed object.
    /// </summary>
    public void ProcessTouch(bool pressed, bool released)
    {
        MouseOrTouch touch = currentTouch;
        if (touch == null)
        {
            return;
        }
        if (pressed)
        {
            touch.pressed = touch.current;
            Notify(touch.pressed, "OnPress", true);
            if (touch.pressed != null)
            {
                selectedObject = touch.pressed;
            }
        }
        if (released && touch.pressed != null)
        {
            GameObject go = touch.pressed;
            touch.pressed = null;
            Notify(go, "OnPress", false);
            if (go == touch.current)
            {
                Notify(go, "OnClick", null);
            }
        }
    }
}

/// <summary>
/// Turns NGUI's messages on one object into delegate calls.
/// </summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onHover;

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    private void OnHover(bool isOver)
    {
        if (onHover != null)
        {
            onHover(gameObject, isOver);
        }
    }

    /// <summary>
    /// The object's listener, added on first use.
    /// </summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

/// <summary>
/// Runs its onPress list when the object is pressed.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate>();

    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            EventDelegate.Execute(onPress);
        }
    }
}

/// <summary>
/// On a click, sends the message functionName (with this object) to target, or to itself when
/// there is no target.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    private void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// Moves the selection on an arrow key: to the object set for that direction, or else to the
/// nearest other navigable object that way.
/// </summary>
public class UIKeyNavigation : MonoBehaviour
{
    private static List<UIKeyNavigation> mList = new List<UIKeyNavigation>();

    public GameObject onUp;
    public GameObject onDown;
    public GameObject onLeft;
    public GameObject onRight;

    protected virtual void OnEnable()
    {
        mList.Add(this);
    }

    protected virtual void OnDisable()
    {
        mList.Remove(this);
    }

    protected virtual void OnKey(KeyCode key)
    {
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }
        GameObject next = null;
        switch (key)
        {
            case KeyCode.UpArrow:
                next = onUp != null ? onUp : GetNearest(Vector3.up);
                break;
            case KeyCode.DownArrow:
                next = onDown != null ? onDown : GetNearest(Vector3.down);
                break;
            case KeyCode.LeftArrow:
                next = onLeft != null ? onLeft : GetNearest(Vector3.left);
                break;
            case KeyCode.RightArrow:
                next = onRight != null ? onRight : GetNearest(Vector3.right);
                break;
        }
        if (next != null)
        {
            UICamera.selectedObject = next;
        }
    }

    private GameObject GetNearest(Vector3 direction)
    {
        Vector3 from = transform.position;
        GameObject nearest = null;
        float best = float.MaxValue;
        for (int i = 0; i < mList.Count; ++i)
        {
            UIKeyNavigation nav = mList[i];
            if (nav == this || nav == null || !nav.enabled)
            {
                continue;
            }
            Vector3 offset = nav.transform.position - from;
            float distance = offset.sqrMagnitude;
            // Only objects within 45 degrees of the direction count.
            if (distance == 0f || Vector3.Dot(direction, offset.normalized) < 0.707f || distance >= best)
            {
                continue;
            }
            best = distance;
            nearest = nav.gameObject;
        }
        return nearest;
    }
}

/// <summary>
/// Binds a key to its object. No keyboard exists here, so it never fires; the game only turns it
/// on and off.
/// </summary>
public class UIKeyBinding : MonoBehaviour
{
}

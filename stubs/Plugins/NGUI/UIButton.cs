// Stand-in for NGUI, written for this project from its callers: not the library's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colours its target's widget by state: its own colour when normal, darker when hovered or
/// pressed, grey when disabled.
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    private static readonly Color mHover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    private static readonly Color mPressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    private static readonly Color mDisabled = new Color(0.5f, 0.5f, 0.5f, 1f);

    public GameObject tweenTarget;

    private State mState = State.Normal;
    private UIWidget mWidget;
    private Color mDefaultColor;

    protected virtual void OnPress(bool isPressed)
    {
        if (enabled && mState != State.Disabled)
        {
            SetState(isPressed ? State.Pressed : State.Normal, false);
        }
    }

    protected virtual void OnHover(bool isOver)
    {
        if (enabled && mState != State.Disabled && mState != State.Pressed)
        {
            SetState(isOver ? State.Hover : State.Normal, false);
        }
    }

    /// <summary>
    /// Nothing animates, so immediate or not, the colour is set at once.
    /// </summary>
    public void SetState(State state, bool immediate)
    {
        if (mWidget == null)
        {
            if (tweenTarget == null)
            {
                tweenTarget = gameObject;
            }
            mWidget = tweenTarget.GetComponent<UIWidget>();
            if (mWidget == null)
            {
                return;
            }
            mDefaultColor = mWidget.color;
        }
        mState = state;
        switch (state)
        {
            case State.Hover:
                mWidget.color = mDefaultColor * mHover;
                break;
            case State.Pressed:
                mWidget.color = mDefaultColor * mPressed;
                break;
            case State.Disabled:
                mWidget.color = mDefaultColor * mDisabled;
                break;
            default:
                mWidget.color = mDefaultColor;
                break;
        }
    }
}

/// <summary>
/// A button: when clicked while enabled, it runs its onClick list. Disabling it turns off its
/// collider (or, with none, the component) and greys it.
/// </summary>
public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get
        {
            if (!enabled)
            {
                return false;
            }
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value)
            {
                return;
            }
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
            }
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected override void OnPress(bool isPressed)
    {
        if (isEnabled)
        {
            base.OnPress(isPressed);
        }
    }

    protected virtual void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

/// <summary>
/// An on/off toggle; toggles that share a non-zero group are exclusive: turning one on turns
/// the others off. Each change runs onChange with current set to the toggle.
/// </summary>
public class UIToggle : UIWidgetContainer
{
    private static List<UIToggle> mList = new List<UIToggle>();

    public static UIToggle current;

    public int group = 0;
    public bool startsActive = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mIsActive;
    private bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set { Set(value); }
    }

    private void OnEnable()
    {
        mList.Add(this);
    }

    private void OnDisable()
    {
        mList.Remove(this);
    }

    private void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            mIsActive = startsActive;
        }
    }

    private void Set(bool state)
    {
        Start();
        if (mIsActive == state)
        {
            return;
        }
        if (state && group != 0)
        {
            for (int i = 0; i < mList.Count; ++i)
            {
                UIToggle other = mList[i];
                if (other != null && other != this && other.group == group && other.value)
                {
                    other.Set(false);
                }
            }
        }
        mIsActive = state;
        UIToggle previous = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = previous;
    }
}

/// <summary>
/// A bar with a value from 0 to 1 (snapped to numberOfSteps when above 1). Each change fills the
/// foreground sprite and runs onChange with current set to the bar.
/// </summary>
public class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;

    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;

    public UIWidget foregroundWidget
    {
        get { return mFG; }
        set { mFG = value; }
    }

    public float value
    {
        get
        {
            if (numberOfSteps > 1)
            {
                return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            }
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before == this.value)
            {
                return;
            }
            UIBasicSprite sprite = mFG as UIBasicSprite;
            if (sprite != null)
            {
                sprite.fillAmount = this.value;
            }
            UIProgressBar previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}

/// <summary>
/// The progress bar under its older name.
/// </summary>
public class UISlider : UIProgressBar
{
    public float sliderValue
    {
        get { return value; }
        set { this.value = value; }
    }
}

/// <summary>
/// A scroll view's bar: its value is the scroll position.
/// </summary>
public class UIScrollBar : UIProgressBar
{
}

/// <summary>
/// A text field: its value shows in its label; Return while it is sent keys submits it, running
/// onSubmit with current set to the field.
/// </summary>
public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public UILabel label;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    [SerializeField] private string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            if (label != null)
            {
                label.text = mValue;
            }
        }
    }

    private void OnKey(KeyCode key)
    {
        if (enabled && (key == KeyCode.Return || key == KeyCode.KeypadEnter))
        {
            UIInput previous = current;
            current = this;
            EventDelegate.Execute(onSubmit);
            current = previous;
        }
    }
}

/// <summary>
/// A drop-down list of items: a click opens or closes it; choosing a value closes it, runs
/// onChange with current set to the list, and sends functionName with the value to
/// eventReceiver, when there is one.
/// </summary>
public class UIPopupList : UIWidgetContainer
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";

    [SerializeField] private string mSelectedItem;
    private bool mOpen;

    public bool isOpen
    {
        get { return mOpen; }
    }

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            mOpen = false;
            if (mSelectedItem == value)
            {
                return;
            }
            mSelectedItem = value;
            UIPopupList previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            {
                eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public string selection
    {
        get { return value; }
        set { this.value = value; }
    }

    public void AddItem(string text)
    {
        items.Add(text);
    }

    private void OnClick()
    {
        if (enabled)
        {
            mOpen = !mOpen && items.Count > 0;
        }
    }
}

/// <summary>
/// An item that can be dragged onto a container: a drag start lifts it (its button or collider
/// turned off), a drag end releases it on the hovered object.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
    protected Transform mTrans;
    protected Transform mParent;
    protected Collider mCollider;
    protected Collider2D mCollider2D;
    protected UIButton mButton;
    protected int mTouchID = int.MinValue;

    private void OnDragStart()
    {
        if (!enabled || mTouchID != int.MinValue)
        {
            return;
        }
        mTrans = transform;
        mParent = mTrans.parent;
        mCollider = GetComponent<Collider>();
        mCollider2D = GetComponent<Collider2D>();
        mButton = GetComponent<UIButton>();
        mTouchID = UICamera.currentTouchID;
        if (mButton != null) mButton.isEnabled = false;
        else if (mCollider != null) mCollider.enabled = false;
        else if (mCollider2D != null) mCollider2D.enabled = false;
    }

    private void OnDragEnd()
    {
        if (mTouchID != int.MinValue)
        {
            OnDragDropRelease(UICamera.hoveredObject);
        }
    }

    /// <summary>
    /// Drops the item into the container under surface, or back where it came from.
    /// </summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        mTouchID = int.MinValue;
        if (mButton != null) mButton.isEnabled = true;
        else if (mCollider != null) mCollider.enabled = true;
        else if (mCollider2D != null) mCollider2D.enabled = true;
        UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
        mTrans.parent = container != null ? container.transform : mParent;
        mTrans.localPosition = Vector3.zero;
    }
}

/// <summary>
/// A place drag-and-drop items can be dropped into.
/// </summary>
public class UIDragDropContainer : MonoBehaviour
{
}

/*
 * Scrolls an NGUI scroll view from one gamepad analog axis each frame, but only while its screen
 * is on top and not transitioning and a pad is connected. Setting the static Focused property
 * disables the previously focused list and enables the new one.
 */
using UnityEngine;

public class UIGamepadScrollList : MonoBehaviour
{
    public UIScrollView scrollView;
    public ControllerAnalogs analog = ControllerAnalogs.None;
    public float deltaSpeed = 1.0f;
    
    private UIScreen            screen; 
    private GamepadManager      gpadManager;
    
    private static UIGamepadScrollList focused = null;
    public static UIGamepadScrollList Focused
    {
        get
        {
            return focused;
        }
        set
        {
            if (focused != value)
            {
                if (focused != null)
                {
                    focused.enabled = false;
                }

                focused = value;

                if (focused != null)
                {
                    focused.enabled = true;
                }
            }
        }
    }

    void Awake()
    {
        screen = GetComponentInParent<UIScreen>();

        gpadManager = GamepadManager.Instance;
    }
    
    void Update () 
    {
        if (screen != null)
        {
            // Screens are compared by name, so any top screen with the same name also passes this
            // check.
            if (ScreenManager.Instance.GetTopScreen().name != screen.name || screen.IsTransitioning)
            {
                return;
            }
        }
        
        if (gpadManager != null && gpadManager.PadCount() == 0)
        {
            return;
        }

        if (analog != ControllerAnalogs.None)
        {
            // Multiplying by Time.deltaTime makes deltaSpeed a per-second rate. For example, an
            // axis value of 0.5, a deltaSpeed of 200 and a 0.016 s frame scroll by 1.6.
            float scrollAmount = gpadManager.getAnalog(analog) * deltaSpeed * Time.deltaTime;

            if (scrollAmount != 0)
            {
                scrollView.Scroll(scrollAmount);
            }
        }
	}
	
}

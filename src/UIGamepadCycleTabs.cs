using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steps the single active UIToggle in a tab list with two gamepad buttons.
/// </summary>
public class UIGamepadCycleTabs : MonoBehaviour
{
  private UIScreen screen;
  
  public List<UIToggle> toggles;
  
  public bool wrapsAround;
  
  private static UIGamepadCycleTabs focused = null;
  
  /// <summary>
  /// Only one cycler is enabled at once; setting a new one disables the previous one.
  /// </summary>
  public static UIGamepadCycleTabs Focused
  {
    get { return focused; }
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
  
  public ControllerButtons forward = ControllerButtons.None;
  public ControllerButtons backward = ControllerButtons.None;

  void Awake()
  {
    this.screen = GetComponentInParent<UIScreen>();
  }
  
  void Update()
  {
    if (this.screen != null)
    {
      if (!this.screen.IsOnTop || this.screen.IsTransitioning)
      {
        return;
      }
    }
    
    if (GamepadManager.Instance.PadCount() == 0)
    {
      return;
    }
  
    if (this.forward != ControllerButtons.None && GamepadManager.Instance.isPressed(this.forward))
    {
      CycleForward();
    }
    else if (this.backward != ControllerButtons.None && GamepadManager.Instance.isPressed(this.backward))
    {
      CycleBackward();
    }
  }

  private void CycleForward()
  {
    // With no toggle on, selected is -1, so forward picks the first tab and backward picks
    // the last tab.
    int selected = toggles.FindIndex(delegate(UIToggle t) { return t.value; });
    int toFocus = selected+1;
    
    // at the end of the tab menu, don't do anything if it doesn't wrap around
    if (selected == toggles.Count - 1)
    {
      if (!wrapsAround) return;
      toFocus = 0;
    }
    
    toggles[toFocus].value = true;
  }
  
  private void CycleBackward()
  {
    int selected = toggles.FindIndex(delegate(UIToggle t) { return t.value; });
    int toFocus = selected < 0 ? toggles.Count - 1 : selected-1;
    
    // at the end of the tab menu, don't do anything if it doesn't wrap around
    if (selected == 0)
    {
      if (!wrapsAround) return;
      toFocus = toggles.Count - 1;
    }
    
    toggles[toFocus].value = true;
  }
}

/*
 * Lets one gamepad button act as a press and click on this NGUI object. Each frame it forwards the
 * button's press and release to the object through UICamera as OnPress and OnClick, posing as the
 * controller touch. When asked to, it also keeps a UIKeyBinding on the same object enabled or
 * disabled to match the object's UIKeyNavigation.
 */
using UnityEngine;

public class UIGamepadBinding : MonoBehaviour
{
  public ControllerButtons button = ControllerButtons.None;
  
  public bool IgnoreIfInputHasFocus = true;
  public bool IgnoreIfKeyNavigationDisabled = false;
  private bool mPress = false;
  
  private UIKeyNavigation mCachedUKV = null;
  private UIKeyBinding mCachedUKB = null;
  
  
  void Start()
  {
    mCachedUKV = GetComponent<UIKeyNavigation>();
    mCachedUKB = GetComponent<UIKeyBinding>();
  }
  
  void Update()
  {
    if (GamepadManager.Instance.PadCount() == 0)
      return;
      
    if (IgnoreIfInputHasFocus && UICamera.inputHasFocus)
      return;
      
    if (IgnoreIfKeyNavigationDisabled && mCachedUKV != null && !mCachedUKV.enabled)
    {
      // then disable this also
      if (mCachedUKB != null && mCachedUKB.enabled)
        mCachedUKB.enabled = false;
        
      return;
    }
    
    if (mCachedUKB != null && !mCachedUKB.enabled)
      mCachedUKB.enabled = true;
    
    UICamera.currentTouch = UICamera.controller;
    UICamera.currentScheme = UICamera.ControlScheme.Controller;
    UICamera.currentTouch.current = gameObject;
    
    if (GamepadManager.Instance.isPressed(button))
    {
      mPress = true;
      UICamera.Notify(gameObject, "OnPress", true);
    }
    
    if (GamepadManager.Instance.isReleased(button))
    {
      UICamera.Notify(gameObject, "OnPress", false);
      
      // OnClick only follows a release whose press this component saw, so a release left over from
      // before the component started working sends OnPress false alone.
      if (mPress)
      {
        UICamera.Notify(gameObject, "OnClick", null);
        mPress = false;
      }
    }
    
    if (gameObject != UICamera.selectedObject)
    {
      UICamera.Notify(gameObject, "OnHover", false);
    }
      
    UICamera.currentTouch.current = null;
  }
}

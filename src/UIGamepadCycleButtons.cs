/*
 * Steps through an ordered list of UIButtons with two gamepad buttons, sending a press, release
 * and click to each button it lands on. The list starts from the inspector array and grows or
 * shrinks as UIGamepadCycledButton children register through AddCycledButton and
 * RemoveCycledButton. Input is read only while the enclosing UIScreen is on top and not
 * transitioning and a pad is connected. The first worked frame after each enable can preselect a
 * starting button and press it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


// Allow cycling through multiple buttons
public class UIGamepadCycleButtons : MonoBehaviour
{
  public UIButton[] m_buttons;
  public UIButton   m_firstSelection;
  
  public ControllerButtons m_forward  = ControllerButtons.None;
  public ControllerButtons m_backward = ControllerButtons.None;
  
  public bool m_selectFirstAvailableChild;
  public bool m_triggerFirstSelectionOnStart;
  public bool m_clearButtonsOnDisable;
  
  private int m_currentSelection;
  
  private UIScreen m_screen;
  private List<UIButton> m_allButtons;
  
  private bool m_firstFrame = true;

  void Awake()
  {
    m_screen = GetComponentInParent<UIScreen>();
    m_allButtons = new List<UIButton>();
    
    if (m_buttons.Length > 0)
    {
      // -1 means there is no current button, so the first forward step lands on index 0. A first
      // selection that is not in the array falls back to index 0 and is dropped.
      m_currentSelection = -1;
      for (int i = 0; i < m_buttons.Length; i++)
      {
        if (m_firstSelection != null && m_buttons[i] == m_firstSelection)
        {
          m_currentSelection = i;
        }
        
        m_allButtons.Add(m_buttons[i]);
      }
      
      if (m_firstSelection != null && m_currentSelection < 0)
      {
        m_currentSelection = 0;
        m_firstSelection = null;
      }
    }
  }
  
  void OnDisable()
  {
    if (m_clearButtonsOnDisable)
    {
      m_allButtons.Clear();
    }
  }
  
  public void OnEnable()
  {
    m_firstFrame = true;
  }

  void Update()
  {
    if (m_screen != null)
    {
      if (!m_screen.IsOnTop || m_screen.IsTransitioning)
      {
        return;
      }
    }
    
    if (GamepadManager.Instance.PadCount() == 0)
    {
      return;
    }
    
    if (m_allButtons.Count == 0)
    {
      return;
    }
  
    if (m_firstFrame)
    {
      m_firstFrame = false;
      
      if (m_selectFirstAvailableChild)
      {
        // This replaces any configured first selection with whatever button is at index 0 of the
        // list.
        m_currentSelection = 0;
        m_firstSelection = m_allButtons[m_currentSelection];
      }
      
      if (m_triggerFirstSelectionOnStart && m_firstSelection != null)
      {
        PressButton(m_firstSelection);
      }
    }
    
    if (m_forward != ControllerButtons.None && GamepadManager.Instance.isPressed(m_forward))
    {
      NextButton();
    }
    else if (m_backward != ControllerButtons.None && GamepadManager.Instance.isPressed(m_backward))
    {
      PreviousButton();
    }
  }

  private void NextButton()
  {
    // There is no wrap: at the last index forward does nothing, and PreviousButton likewise stops
    // at index 0.
    if (m_currentSelection < m_allButtons.Count - 1)
    {
      m_currentSelection++;
      PressButton(m_allButtons[m_currentSelection]);
    }
  }
  
  private void PreviousButton()
  {
    if (m_currentSelection > 0 && m_allButtons.Count > 0)
    {
      m_currentSelection--;
      PressButton(m_allButtons[m_currentSelection]);
    }
  }
  
  private void PressButton(UIButton button)
  { 
    if (UICamera.inputHasFocus)
    {
      return;
    }

    UICamera.currentTouch = UICamera.controller;
    UICamera.currentScheme = UICamera.ControlScheme.Mouse;
    UICamera.currentTouch.current = gameObject;
    
    UICamera.Notify(button.gameObject, "OnPress", true);
    UICamera.Notify(button.gameObject, "OnPress", false);
    UICamera.Notify(button.gameObject, "OnClick", null);
    
    UICamera.currentTouch.current = null;
    
    // Only buttons carrying a UIKeyNavigation become the UICamera selected object.
    UIKeyNavigation knav = button.gameObject.GetComponent<UIKeyNavigation>();
    if (knav != null)
    {
      UICamera.selectedObject = button.gameObject;
    }
  }
  
  public void AddCycledButton(UIButton cb)
  {
    if (!m_allButtons.Contains(cb))
    {
      m_allButtons.Add(cb);
    }
  }
  
  public void RemoveCycledButton(UIButton cb)
  {
    if (m_firstSelection == cb)
    {
      m_firstSelection = null;
    }
    
    if (m_allButtons.IndexOf(cb) >= 0)
    {
      // Removing any listed button resets the position to index 0 rather than adjusting it,
      // whether the removed button came before or after the current one.
      m_currentSelection = 0;
    }
    
    m_allButtons.Remove(cb);
  }
}

/*
 * Moves the selection through the items of an NGUI scroll view with one analog axis. It picks the
 * nearest item in the pushed direction by world position and scrolls the panel when that item is
 * not fully visible. Items register themselves through AddCycledListItem and RemoveCycledListItem.
 * A small state machine paces the input. A visible target is selected at once, then input is
 * ignored for a short cooldown. A hidden target is selected as a SpringPanel starts, and input
 * stays ignored until the spring finishes. Holding the stick one way long enough turns on
 * autoscrolling, which drops the cooldown and stiffens the spring.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGamepadCycleListItems : MonoBehaviour
{
  /// <summary>
  /// ReceivingInput acts on the stick, and ScrollingToItem starts the spring on the next frame.
  /// IgnoringInput blocks all work, including hold timing, until the spring's finish callback or
  /// SetEnabled(true). IgnoringInputForTime waits out m_timeToIgnoreInput.
  /// </summary>
  private enum UIGamepadCycleListItemsState
  {
    IgnoringInput,
    ReceivingInput,
    ScrollingToItem,
    IgnoringInputForTime
  }
  
  private UIScrollView m_scrollView;
  private UIScreen m_screen;
  private UIPanel m_panel;
  
  private List<UIGamepadCycledListItem> m_cycledItems;
  
  private UIGamepadCycleListItemsState m_state = UIGamepadCycleListItemsState.ReceivingInput;
  
  private UIGamepadCycledListItem m_selectedItem;
  private UIGamepadCycledListItem m_nextSelectedItem;
  
  /// <summary>
  /// Seconds of cooldown after a selection that needs no scrolling; skipped while autoscrolling.
  /// </summary>
  private const float m_timeToIgnoreInput = 0.3f;
  private float m_timeIgnoringInput = 0f;
  
  /// <summary>
  /// Seconds the stick must stay pushed the same way, over consecutive worked frames, before
  /// autoscrolling starts.
  /// </summary>
  private const float m_timeToStartAutoscroll = 0.5f;
  private float m_timeAnalogHeld = 0f;
  private float m_lastDelta = 0f;
  private bool  m_autoscrolling = false;
  
  public ControllerAnalogs m_analogInput = ControllerAnalogs.None;

  void Awake()
  {
    m_scrollView = GetComponent<UIScrollView>();
    
    m_panel = GetComponent<UIPanel>();
    m_screen = GetComponentInParent<UIScreen>();
    
    m_cycledItems = new List<UIGamepadCycledListItem>();
  }
  
  void Start()
  {
  }
  
  void Update()
  {
    if (!ShouldWork())
      return;
      
    float delta = GamepadManager.Instance.getAnalog(m_analogInput);
    // Hold time only grows when this frame and the previous worked frame push with the same sign.
    // Releasing or reversing the stick resets it and ends autoscrolling. At 60 frames per second,
    // the 0.5 second threshold is crossed after about 30 such frames.
    if (delta != 0 && m_lastDelta != 0 && Math.Sign(delta) == Math.Sign(m_lastDelta))
    {
      m_timeAnalogHeld += Time.deltaTime;
      if (m_timeAnalogHeld >= m_timeToStartAutoscroll)
      {
        m_autoscrolling = true;
      }
    }
    else
    {
      m_timeAnalogHeld = 0f;
      m_autoscrolling = false;
    }
    
    if (m_state == UIGamepadCycleListItemsState.ReceivingInput)
    {
      if (delta != 0)
      {
        // here we want to cycle through the selected items based on the
        // input: but first, we must make sure that the current selected
        // item is actually the item we're using as our reference point
        if (UICamera.selectedObject != null && m_selectedItem != null && UICamera.selectedObject != m_selectedItem.gameObject)
        {
          SelectItem(m_selectedItem);
          
          m_state = UIGamepadCycleListItemsState.IgnoringInputForTime;
          m_timeIgnoringInput = 0f;
        }
        else
        {
          if (m_selectedItem == null)
          {
            // find the first item
            UIGamepadCycledListItem first = FindFirstItemInList(false);
            UIGamepadCycledListItem firstNotSkipped = FindFirstItemInList(true);
            // If every item is skipped, nothing is selected and the state stays ReceivingInput, so
            // the next frame tries again.
            if (firstNotSkipped != null)
            {
              if (first == firstNotSkipped)
              {
                SelectItem(first);
                m_state = UIGamepadCycleListItemsState.IgnoringInputForTime;
                m_timeIgnoringInput = 0f;
              }
              else
              {
                // this item should be centered
                if (NeedsToScrollToItem(firstNotSkipped))
                {
                  // The first item, although skipped, becomes the reference position, so the
                  // scroll brings the first selectable item to where the first item sits.
                  m_selectedItem = first;
                  m_nextSelectedItem = firstNotSkipped;
                  m_state = UIGamepadCycleListItemsState.ScrollingToItem;
                }
                else
                {
                  SelectItem(firstNotSkipped);
                  m_state = UIGamepadCycleListItemsState.IgnoringInputForTime;
                  m_timeIgnoringInput = 0f;
                }
              }
            }
          }
          else
          {
            UIGamepadCycledListItem item = FindAdjacentItemInList(delta);
            if (item != null)
            {
              // need to determine if we need to scroll to the item or simply
              // click on the now selected (but not centered) item
              if (NeedsToScrollToItem(item))
              {
                m_nextSelectedItem = item;
                m_state = UIGamepadCycleListItemsState.ScrollingToItem;
              }
              else
              {
                SelectItem(item);
                m_state = UIGamepadCycleListItemsState.IgnoringInputForTime;
                m_timeIgnoringInput = 0f;
              }
            }
            else
            {
              // At the end of the list in the pushed direction, the current item is reselected and
              // the cooldown still applies.
              SelectItem(m_selectedItem);
              m_state = UIGamepadCycleListItemsState.IgnoringInputForTime;
              m_timeIgnoringInput = 0f;
            }
          }
        }
      }
    }
    else if (m_state == UIGamepadCycleListItemsState.ScrollingToItem)
    {
      // The target item is placed where the current item is. Any axis the scroll view cannot move
      // keeps the panel's current coordinate.
      Vector3 offset = ComputeScrollingOffset(m_selectedItem, m_nextSelectedItem);
      
      if (!m_scrollView.canMoveHorizontally)
      {
        offset.x = m_panel.cachedTransform.localPosition.x;
      }
      
      if (!m_scrollView.canMoveVertically)
      {
        offset.y = m_panel.cachedTransform.localPosition.y;
      }
      
      // The spring strength doubles while autoscrolling, so held input scrolls faster.
      float strength = m_autoscrolling ? 60f : 30f;
      
      SpringPanel sp = SpringPanel.Begin(m_panel.cachedGameObject, offset, strength);
      // Apart from SetEnabled(true), only this callback returns the component to ReceivingInput
      // after a scroll, because ShouldWork blocks every frame spent in IgnoringInput.
      sp.onFinished += delegate() {
        m_state = UIGamepadCycleListItemsState.ReceivingInput;
      };
      
      // The item is selected right away, before the spring settles.
      SelectItem(m_nextSelectedItem);
      m_nextSelectedItem = null;
      
      m_state = UIGamepadCycleListItemsState.IgnoringInput;
    }
    else if (m_state == UIGamepadCycleListItemsState.IgnoringInputForTime)
    {
      m_timeIgnoringInput += Time.deltaTime;
      // With autoscrolling on, the cooldown ends on the next frame.
      if (m_timeIgnoringInput > m_timeToIgnoreInput || m_autoscrolling)
      {
        m_state = UIGamepadCycleListItemsState.ReceivingInput;
      }
    }
    
    m_lastDelta = delta;
  }
  
  private Vector3 ComputeScrollingOffset(UIGamepadCycledListItem from, UIGamepadCycledListItem to)
  {
    // Both positions are taken in panel space, so their difference is how far the panel must move.
    // Example: panel at local (0,0), from at panel y 0 and to at panel y -100 give delta (0,-100)
    // and a target panel position of (0,100). That raises the list until the target sits where the
    // source was.
    Vector3 fromPosInPanel = m_panel.cachedTransform.InverseTransformPoint(from.gameObject.transform.position);
    Vector3 toPosInPanel = m_panel.cachedTransform.InverseTransformPoint(to.gameObject.transform.position);
    
    Vector3 delta = toPosInPanel - fromPosInPanel;
    Vector3 pos = m_panel.cachedTransform.localPosition - delta;    
    
    return pos;
  }
  
  private bool ShouldWork()
  {
    if (m_screen != null)
    {
      if (!m_screen.IsOnTop || m_screen.IsTransitioning)
      {
        return false;
      }
    }
    
    if (GamepadManager.Instance != null && GamepadManager.Instance.PadCount() == 0)
    {
      return false;
    }
    
    if (m_cycledItems.Count == 0)
    {
      return false;
    }
    
    if (m_analogInput == ControllerAnalogs.None)
    {
      return false;
    }
    
    if (m_state == UIGamepadCycleListItemsState.IgnoringInput)
    {
      return false;
    }
    
    return true;
  }
  
  private bool NeedsToScrollToItem(UIGamepadCycledListItem item)
  {
    // Tests two opposite corners of the item's widget bounds; the item counts as visible only when
    // both lie inside the panel.
    Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(item.gameObject.transform);
    if (m_panel.IsVisible(b.center + b.extents) && m_panel.IsVisible(b.center - b.extents))
    {
      return false;
    }
    
    return true;
  }
  
  private void SelectItem(UIGamepadCycledListItem item)
  {
    UICamera.selectedObject = item.gameObject;
    m_selectedItem = item;
  }
  
  private UIGamepadCycledListItem FindFirstItemInList(bool skipDisabled)
  {
    // Which end counts as first follows the axis: the smallest world x for a horizontal stick, the
    // largest world y for a vertical one. Any other analog gives null.
    if (m_analogInput == ControllerAnalogs.LeftStickX || m_analogInput == ControllerAnalogs.RightStickX)
    {
      return FindLeftmostItem(skipDisabled);
    }
    else if (m_analogInput == ControllerAnalogs.LeftStickY || m_analogInput == ControllerAnalogs.RightStickY)
    {
      return FindTopmostItem(skipDisabled);
    }
    
    return null;
  }
  
  private UIGamepadCycledListItem FindLeftmostItem(bool skipDisabled)
  {
    float minX = float.MaxValue;
    UIGamepadCycledListItem minX_item = null;
    
    foreach (UIGamepadCycledListItem item in m_cycledItems)
    {
      if (skipDisabled)
      {
        if (item.SkipsSelection)
        {
          continue;
        }
      }
      
      // The strict comparison keeps the earliest registered item on a tie. An empty or fully
      // skipped list returns null.
      if (item.gameObject.transform.position.x < minX)
      {
        minX = item.gameObject.transform.position.x;
        minX_item = item;
      }
    }
    
    return minX_item;
  }
  
  private UIGamepadCycledListItem FindTopmostItem(bool skipDisabled)
  {
    float maxY = float.MinValue;
    UIGamepadCycledListItem maxY_item = null;
    
    foreach (UIGamepadCycledListItem item in m_cycledItems)
    {
      if (skipDisabled)
      {
        if (item.SkipsSelection)
        {
          continue;
        }
      }
      
      if (item.gameObject.transform.position.y > maxY)
      {
        maxY = item.gameObject.transform.position.y;
        maxY_item = item;
      }
    }
    
    return maxY_item;
  }
  
  private UIGamepadCycledListItem FindAdjacentItemInList(float delta)
  {
    if (m_analogInput == ControllerAnalogs.LeftStickX || m_analogInput == ControllerAnalogs.RightStickX)
    {
      return FindNearestHorizontal(delta);
    }
    else if (m_analogInput == ControllerAnalogs.LeftStickY || m_analogInput == ControllerAnalogs.RightStickY)
    {
      return FindNearestVertical(delta);
    }
    
    return null;
  }
  
  private UIGamepadCycledListItem FindNearestHorizontal(float delta)
  {
    float selfX = m_selectedItem.gameObject.transform.position.x;
    
    float minDelta = float.MaxValue;
    UIGamepadCycledListItem min = null;
    
    foreach (UIGamepadCycledListItem item in m_cycledItems)
    {
      if (item == m_selectedItem) // don't want the selected item
        continue;
        
      if (item.SkipsSelection)
        continue;
        
      float itemX = item.gameObject.transform.position.x;
      // Only distance along this axis counts, and only items strictly on the pushed side qualify;
      // ties keep the earlier registered item. Example: with the selection at x 0 and others at
      // -50, 40 and 90, a positive delta picks 40 and a negative one picks -50.
      float distance = Mathf.Abs(selfX - itemX);
        
      if (delta > 0)
      {
        if (itemX > selfX)
        {
          if (distance < minDelta)
          {
            min = item;
            minDelta = distance;
          }
        }
      }
      else if (delta < 0)
      {
        if (itemX < selfX)
        {
          if (distance < minDelta)
          {
            min = item;
            minDelta = distance;
          }
        }
      }
    }
    
    return min;
  }
  
  private UIGamepadCycledListItem FindNearestVertical(float delta)
  {
    float selfY = m_selectedItem.gameObject.transform.position.y;
    
    float minDelta = float.MaxValue;
    UIGamepadCycledListItem min = null;
    
    foreach (UIGamepadCycledListItem item in m_cycledItems)
    {
      if (item == m_selectedItem) // don't want the selected item
        continue;
        
      if (item.SkipsSelection)
        continue;
        
      float itemY = item.gameObject.transform.position.y;
      // Same rule as FindNearestHorizontal but on y, where a positive delta looks for items higher
      // up.
      float distance = Mathf.Abs(selfY - itemY);
        
      if (delta > 0)
      {
        if (itemY > selfY)
        {
          if (distance < minDelta)
          {
            min = item;
            minDelta = distance;
          }
        }
      }
      else if (delta < 0)
      {
        if (itemY < selfY)
        {
          if (distance < minDelta)
          {
            min = item;
            minDelta = distance;
          }
        }
      }
    }
    
    return min;
  }
  
  public void AddCycledListItem(UIGamepadCycledListItem cli)
  {
    // There is no duplicate check, so an item added twice is listed twice.
    m_cycledItems.Add(cli);
  }
  
  public void RemoveCycledListItem(UIGamepadCycledListItem cli)
  {
    m_cycledItems.Remove(cli);
  }
  
  public void SetEnabled(bool enabled)
  {
    if (enabled)
    {
      // SetEnabled(false) halts Update through ShouldWork. A spring that is already running still
      // sets ReceivingInput when it finishes.
      m_state = UIGamepadCycleListItemsState.ReceivingInput;
    }
    else
    {
      m_state = UIGamepadCycleListItemsState.IgnoringInput;
    }
  }
}

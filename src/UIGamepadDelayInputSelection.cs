/*
 * Keeps a UIInput off while a gamepad is connected and turns it on only when the button is
 * pressed, so the field takes text only after an explicit press.
 * GamepadManager.GamepadCountChanged re-runs this check when pads are connected or removed. The
 * input is switched off again when the touchscreen keyboard closes or another object takes the
 * selection.
 */
using UnityEngine;
using System.Collections;

public class UIGamepadDelayInputSelection : UIButton
{
  private UIInput m_input = null;
  private bool m_keyboardVisible = false;

  void Start()
  {
    m_input = GetComponent<UIInput>();
    GamepadManager.GamepadCountChanged += HandleGamepadCountChanged;

    HandleGamepadCountChanged();
  }
  
  private void OnDestroy()
  {
    GamepadManager.GamepadCountChanged -= HandleGamepadCountChanged;
  }

  private void HandleGamepadCountChanged()
  {
    if (GamepadManager.Instance.PadCount() > 0)
    {
      m_input.enabled = false;
    }
    else
    {
      m_input.enabled = true;
    }
  }

  void Update()
  {
    // don't do anything if there's no gamepad
    if (GamepadManager.Instance.PadCount() == 0)
    {
      return;
    }
  
    if (TouchScreenKeyboard.visible)
    {
      m_keyboardVisible = true;
    }
    else if (m_keyboardVisible)
    {
      m_input.enabled = false;
      m_keyboardVisible = false;
    }
  }

  protected override void OnPress(bool pressed)
  {
    if (GamepadManager.Instance.PadCount() == 0)
    {
      return;
    }
  
    if (pressed)
    {
      m_input.enabled = true;
      StartCoroutine(DelayedInputSelect());
    }
  }

  void OnSelect(bool selected)
  {
    if (GamepadManager.Instance.PadCount() == 0)
    {
      return;
    }
  
    if (!selected)
    {
      StartCoroutine(DelayedInputDisable());
    }
  }

  IEnumerator DelayedInputSelect()
  {
    // Clearing first makes the assignment a change of selection even when this object was already
    // selected.
    UICamera.selectedObject = null;
    UICamera.selectedObject = this.gameObject;
    yield return null;
  }

  IEnumerator DelayedInputDisable()
  {
    // Waiting one frame lets the new selection settle; a null selection leaves the input on.
    yield return null;
    if (UICamera.selectedObject != this.gameObject && UICamera.selectedObject != null)
    {
      m_input.enabled = false;
    }
  }
}

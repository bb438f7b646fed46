/*
 * Turns gamepad input into NGUI events on the selected object of the UICamera on this GameObject.
 * Submit buttons become a Return press and release through ProcessTouch, and sticks and direction
 * buttons become one arrow OnKey per axis. Directional steps stamp one shared timestamp, so both
 * submit and navigation wait out their cooldowns after any step. Each frame it also checks for a
 * missing pad on devices that need one and opens a chosen overlay screen. MuteEvents or an empty
 * event mask suspends the event work but not the missing-pad check.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UICamera))]
public class UIGamepadNavigation : MonoBehaviour
{
  private const int NUM_FRAMES_BEFORE_DISCONNECT_MSG = 30;

  public enum NavButtonBehaviour
  {
    OnDown,
    RepeatWhilePressed
  }

  public NavButtonBehaviour buttonBehaviour = NavButtonBehaviour.OnDown;

  public float analogCooldown = 0.25f;
  [Range(0f, 1f)] public float analogMagnitudeThreshold = 0.75f;
  public ControllerAnalogs[] horizontalAnalogs = new ControllerAnalogs[] { ControllerAnalogs.LeftStickX };
  public ControllerAnalogs[] verticalAnalogs = new ControllerAnalogs[] { ControllerAnalogs.LeftStickY };

  public float buttonCooldown = 0.25f;
  public ControllerButtons[] leftButtons = new ControllerButtons[] { ControllerButtons.DPadLeft };
  public ControllerButtons[] rightButtons = new ControllerButtons[] { ControllerButtons.DPadRight };
  public ControllerButtons[] upButtons = new ControllerButtons[] { ControllerButtons.DPadUp };
  public ControllerButtons[] downButtons = new ControllerButtons[] { ControllerButtons.DPadDown };

  public ControllerButtons[] submitButtons = new ControllerButtons[] { ControllerButtons.A };
  public ControllerButtons[] backButtons = new ControllerButtons[] { ControllerButtons.B, ControllerButtons.LeftSpecial};

  public List<string> devicesRequiringGamepad;

  [GeneratedDropDown("GetScreenNames", false)]
  public string noGamepadScreen;

  public bool MuteEvents
  {
    get;
    set;
  }

  public bool DeviceRequiresGamepad
  {
    get { return deviceRequiresGamepad; }
  }

  private UICamera cam;
  private bool deviceRequiresGamepad;
  private float lastNavTime = -1;

  private int framesSinceDisconnect;

  void Awake()
  {
    this.cam = GetComponent<UICamera>();

    // With the axis names cleared, the camera reads no axes itself, which leaves directional input
    // to this component.
    this.cam.verticalAxisName = string.Empty;
    this.cam.horizontalAxisName = string.Empty;

    this.MuteEvents = false;

    string deviceModel = SystemInfo.deviceModel;
    if (deviceModel == null)
    {
      deviceRequiresGamepad = false;
    }
    else
    {
      // Uses a substring match against the device model, so an entry matches any model name that
      // contains it. An Android TV device needs a gamepad regardless of the list.
      this.deviceRequiresGamepad = devicesRequiringGamepad.Exists(s => deviceModel.Contains(s));
      this.deviceRequiresGamepad |= AndroidDeviceInfo.IsTVDeviceWithAndroidOS();
    }
  }

  /// <summary>
  /// Called every frame from Update, not only when the pad count changes.
  /// </summary>
  private void HandleGamepadCountChanged()
  {
    if (GamepadManager.Instance.PadCount() == 0 && this.deviceRequiresGamepad && !string.IsNullOrEmpty(this.noGamepadScreen))
    {
      // check that we have a screen manage and were not at the start
      // of the game waiting for something to show up
      if (ScreenManager.Instance == null || Time.realtimeSinceStartup < 10f)
      {
        return;
      }

      // Counts consecutive frames with no pad. With the limit of 30, the overlay check runs on the
      // 30th frame and the count restarts, so it repeats every 30 frames while no pad is present.
      // The early return above neither counts nor resets.
      if (++framesSinceDisconnect < NUM_FRAMES_BEFORE_DISCONNECT_MSG)
      {
        return;
      }

      UIScreen s = ScreenManager.Instance.GetScreenOverlay(this.noGamepadScreen);
      // The overlay is opened only when it is not already showing.
      if (s == null)
      {
        ScreenManager.Instance.ShowScreenOverlay(this.noGamepadScreen, null);
      }

      framesSinceDisconnect = 0;
    }
    else
    {
      framesSinceDisconnect = 0;
    }
  }

  void Update()
  {
    HandleGamepadCountChanged();

    if (GamepadManager.Instance.PadCount() == 0)
    {
      return;
    }

    if (MuteEvents)
    {
      return;
    }

    if (cam.eventReceiverMask.value == 0)
    {
      return;
    }

    UICamera.currentScheme = UICamera.ControlScheme.Controller;

    float t = RealTime.time;

    UICamera.currentTouchID = -100;
    UICamera.currentTouch = UICamera.controller;

    bool pressed = false;
    bool released = false;
    // Submit is gated by the navigation timestamp, so a press within buttonCooldown seconds of the
    // last step is dropped. Submit itself never updates lastNavTime.
    if (t - lastNavTime >= buttonCooldown)
    {
      for (int i = 0; i < submitButtons.Length; i++)
      {
        // Across several submit buttons, only one press and one release are taken per frame, and
        // both map to Return.
        if (!pressed && GamepadManager.Instance.isPressed(submitButtons[i]))
        {
          UICamera.currentKey = KeyCode.Return;
          pressed = true;
        }

        if (!released && GamepadManager.Instance.isReleased(submitButtons[i]))
        {
          UICamera.currentKey = KeyCode.Return;
          released = true;
        }
      }
    }

    if (pressed || released)
    {
      UICamera.currentScheme = UICamera.ControlScheme.Controller;
      // The touch is pointed at the current selection for ProcessTouch, and last is cleared
      // afterwards.
      UICamera.currentTouch.last = UICamera.currentTouch.current;
      UICamera.currentTouch.current = UICamera.selectedObject;
      cam.ProcessTouch(pressed, released);
      UICamera.currentTouch.last = null;
    }

    int vertical = 0;
    int horizontal = 0;

    // Each analog past the threshold adds or subtracts one, so inputs on one axis add up and
    // opposite ones cancel. Example with threshold 0.75: LeftStickY at 0.8 plus a held up button
    // gives vertical 2, which still sends one UpArrow. Up and down together give 0 and no event.
    if (t - lastNavTime >= analogCooldown)
    {
      for (int i = 0; i < verticalAnalogs.Length; i++)
      {
        float v = GamepadManager.Instance.getAnalog(verticalAnalogs[i]);
        if (v >= analogMagnitudeThreshold)
        {
          vertical++;
        }
        else if (v <= -analogMagnitudeThreshold)
        {
          vertical--;
        }
      }

      for (int i = 0; i < horizontalAnalogs.Length; i++)
      {
        float v = GamepadManager.Instance.getAnalog(horizontalAnalogs[i]);
        if (v >= analogMagnitudeThreshold)
        {
          horizontal++;
        }
        else if (v <= -analogMagnitudeThreshold)
        {
          horizontal--;
        }
      }
    }

    if (t - lastNavTime >= buttonCooldown)
    {
      // OnDown counts a button only through isPressed. RepeatWhilePressed polls isDown, so a held
      // button steps again each time the cooldown passes.
      if (buttonBehaviour == NavButtonBehaviour.OnDown)
      {
        for (int i = 0; i < upButtons.Length; i++)
        {
          if (GamepadManager.Instance.isPressed(upButtons[i]))
          {
            vertical++;
          }
        }

        for (int i = 0; i < downButtons.Length; i++)
        {
          if (GamepadManager.Instance.isPressed(downButtons[i]))
          {
            vertical--;
          }
        }

        for (int i = 0; i < rightButtons.Length; i++)
        {
          if (GamepadManager.Instance.isPressed(rightButtons[i]))
          {
            horizontal++;
          }
        }

        for (int i = 0; i < leftButtons.Length; i++)
        {
          if (GamepadManager.Instance.isPressed(leftButtons[i]))
          {
            horizontal--;
          }
        }
      }
      else
      {
        for (int i = 0; i < upButtons.Length; i++)
        {
          if (GamepadManager.Instance.isDown(upButtons[i]))
          {
            vertical++;
          }
        }

        for (int i = 0; i < downButtons.Length; i++)
        {
          if (GamepadManager.Instance.isDown(downButtons[i]))
          {
            vertical--;
          }
        }

        for (int i = 0; i < rightButtons.Length; i++)
        {
          if (GamepadManager.Instance.isDown(rightButtons[i]))
          {
            horizontal++;
          }
        }

        for (int i = 0; i < leftButtons.Length; i++)
        {
          if (GamepadManager.Instance.isDown(leftButtons[i]))
          {
            horizontal--;
          }
        }
      }
    }

    if (vertical != 0)
    {
      UICamera.currentScheme = UICamera.ControlScheme.Controller;
      // Only the sign matters: each axis sends at most one arrow key per frame.
      UICamera.Notify(UICamera.selectedObject, "OnKey", vertical > 0 ? KeyCode.UpArrow : KeyCode.DownArrow);
    }

    if (horizontal != 0)
    {
      UICamera.currentScheme = UICamera.ControlScheme.Controller;
      UICamera.Notify(UICamera.selectedObject, "OnKey", horizontal > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
    }

    if (vertical != 0 || horizontal != 0)
    {
      // Stamping the time starts both cooldowns, for analog and button input alike.
      lastNavTime = t;
    }
      
    UICamera.currentTouch = null;
    UICamera.currentKey = KeyCode.None;
  }

  public bool IsConsole()
	{
    // Reports the same flag as DeviceRequiresGamepad.
    return this.deviceRequiresGamepad;
	}
}

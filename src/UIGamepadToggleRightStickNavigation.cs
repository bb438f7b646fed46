/*
 * Switches between left-side navigation and right-stick mode from gamepad input each frame. It
 * saves the NGUI selection when the right stick takes over and restores it when the left stick, a
 * d-pad direction or a shoulder button is used again. Right-stick input is checked first, so it
 * wins when both sticks move in the same frame.
 */
using UnityEngine;
using System;

public class UIGamepadToggleRightStickNavigation : MonoBehaviour  {
    private enum NavigationMode
    {
        LeftNavigation,
        RightNavigation
    };

    private NavigationMode m_navigationMode;
    private GameObject m_lastSelectedLeftModeObject;

    private void Awake()
    {
        m_navigationMode = NavigationMode.LeftNavigation;
        GoToLeftControlsMode();
    }

    private void Start()
    {
    }

    private void Update()
    {
        float xAxis = Math.Abs(GamepadManager.Instance.getAnalog(ControllerAnalogs.RightStickX));
        float yAxis = Math.Abs(GamepadManager.Instance.getAnalog(ControllerAnalogs.RightStickY));
        // Any nonzero deflection counts; no dead zone is applied here.
        if (xAxis > 0f || yAxis > 0f)
        {
            GoToRightStickMode();
            return;
        }

        xAxis = Math.Abs(GamepadManager.Instance.getAnalog(ControllerAnalogs.LeftStickX));
        yAxis = Math.Abs(GamepadManager.Instance.getAnalog(ControllerAnalogs.LeftStickY));
        if (xAxis > 0f || yAxis > 0f)
        {
            GoToLeftControlsMode();
            return;
        }

        // Only d-pad and shoulder buttons switch back to left mode; other pressed buttons leave
        // the mode unchanged.
        foreach (ControllerButtons button in Enum.GetValues(typeof(ControllerButtons)))
        {
            if (GamepadManager.Instance.isPressed(button))
            {
                if (button == ControllerButtons.DPadDown ||
                    button == ControllerButtons.DPadLeft ||
                    button == ControllerButtons.DPadRight ||
                    button == ControllerButtons.DPadUp ||
                    button == ControllerButtons.LeftShoulder ||
                    button == ControllerButtons.RightShoulder)
                {
                    GoToLeftControlsMode();
                    return;
                }
            }
        }
    }

    private void GoToRightStickMode()
    {
        // Acting only on the switch from left mode stops a held right stick from overwriting the
        // saved selection every frame.
        if (m_navigationMode != NavigationMode.LeftNavigation)
            return;

        m_lastSelectedLeftModeObject = UICamera.selectedObject;
        m_navigationMode = NavigationMode.RightNavigation;
    }

    private void GoToLeftControlsMode()
    {
        // Already being in left mode returns at once, so the saved object is not reapplied every
        // frame while the left stick moves.
        if (m_navigationMode != NavigationMode.RightNavigation)
            return;

        UICamera.selectedObject = m_lastSelectedLeftModeObject;
        m_navigationMode = NavigationMode.LeftNavigation;
    }
}

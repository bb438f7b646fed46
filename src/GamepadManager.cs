using System;
using UnityEngine;

/// <summary>
/// The gamepads, as the engine reports them: how many are connected (GamepadCountChanged is
/// raised when that changes) and the buttons of the pads, read once a frame, so isPressed and
/// isReleased report the frame a button went down or up. The sticks and triggers are the engine's
/// axes named after their ControllerAnalogs value (-1 to 1); the D-pad, which no named axis
/// gives, reads as up. While disabled, or with no pad, no button reads as down and the sticks
/// read as centred. Made on first use and kept across scenes.
/// </summary>
public class GamepadManager : MonoBehaviour
{
    /// <summary>
    /// The engine's joystick button number of each ControllerButtons value (-1: an axis).
    /// </summary>
    private static readonly int[] s_buttonNumbers = { 8, 9, 2, 3, 0, 1, -1, -1, -1, -1, 4, 5, 6, 7, -1 };

    public static event Action GamepadCountChanged;

    private static GamepadManager s_instance;

    private bool[] m_down = new bool[s_buttonNumbers.Length];
    private bool[] m_wasDown = new bool[s_buttonNumbers.Length];
    private int m_padCount;
    private bool m_enabled = true;

    public static GamepadManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("GamepadManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<GamepadManager>();
                s_instance.ReadPads();
            }
            return s_instance;
        }
    }

    public void Update()
    {
        int count = m_padCount;
        ReadPads();
        if (count != m_padCount && GamepadCountChanged != null)
        {
            GamepadCountChanged();
        }
    }

    private void ReadPads()
    {
        m_padCount = 0;
        foreach (string name in Input.GetJoystickNames())
        {
            if (!string.IsNullOrEmpty(name))
            {
                m_padCount++;
            }
        }

        bool[] previous = m_wasDown;
        m_wasDown = m_down;
        m_down = previous;
        for (int i = 0; i < s_buttonNumbers.Length; i++)
        {
            m_down[i] = m_padCount > 0 && s_buttonNumbers[i] >= 0 && Input.GetKey(KeyCode.JoystickButton0 + s_buttonNumbers[i]);
        }
    }

    public int PadCount()
    {
        return m_padCount;
    }

    public bool isAnyGamepadConnected()
    {
        return m_padCount > 0;
    }

    public void EnableGamepad()
    {
        m_enabled = true;
    }

    public void DisableGamepad()
    {
        m_enabled = false;
    }

    public bool isDown(ControllerButtons button)
    {
        return m_enabled && m_down[(int)button];
    }

    public bool isPressed(ControllerButtons button)
    {
        return m_enabled && m_down[(int)button] && !m_wasDown[(int)button];
    }

    public bool isReleased(ControllerButtons button)
    {
        return m_enabled && !m_down[(int)button] && m_wasDown[(int)button];
    }

    public float getAnalog(ControllerAnalogs analog)
    {
        return m_enabled && m_padCount > 0 ? Input.GetAxis(analog.ToString()) : 0f;
    }
}

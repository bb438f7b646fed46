/*
 * Polls keyboard keys and gamepad axes each frame into a per-action key state and reports whether
 * any action is held. Awake starts a controller check and sets up EasyTouch on the camera found
 * under the PlayerHUD's root. Start loads the bindings from the first GameTuningData entry. Update
 * then rebuilds the state, keeping last frame's copy so the virtual-key helpers can tell presses
 * from releases.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rules;
using Utilities;
using common;
using online.common.services;

public class PvPGameplayInputHandler : MonoBehaviour
{
	private Dictionary<PvPGameplayAction, InputMapping> m_inputMappingByAction = new Dictionary<PvPGameplayAction, InputMapping>();
   
    private enum VirtualKeys
    {
        Invalid,
    }

    private bool m_isKeyPressed = false;
    private bool m_isPlayerAlive = true;

    /// <summary>
    /// Indexed by action value, so every bound action must be below 11.
    /// </summary>
    bool[] m_keystate = new bool[11];
    bool[] m_previousKeystate = new bool[11];

    private bool isControllerConnected = false;
    
    private float axisDeadZone;
    private InputButton[] m_keyBindings;
    private InputAxis[] m_axisBindings;

    public void Awake()
    {
        StartCoroutine(CheckForControllers());
        Singleton<EasyTouchInputReceiver>.Create();
		Singleton<EasyTouchInputReceiver>.Instance.Initialize();
		PlayerHUD hud = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;
		// A PlayerHUD must exist in the scene when this Awake runs.
		GameObject playerRoot = hud.gameObject.transform.root.gameObject;
		Camera playerCamera = playerRoot.GetComponentInChildren<Camera>();

		EasyTouch eT = Singleton<EasyTouchInputReceiver>.Instance.EnableEasyTouch(playerCamera, playerCamera);
		if(eT != null){
			// A bitmask with only the FrontEnd layer's bit set, so only that layer counts as NGUI
			// for EasyTouch.
			eT.nGUILayers = 1 << LayerMask.NameToLayer("FrontEnd");
		}
    }

    public void Start()
    {
		List<GameTuningData> gameTuning = RulesManager.Instance().GetAllOfType<GameTuningData>();
		// Only the first tuning entry is used, so the list must not be empty.
		m_keyBindings = gameTuning[0].inputData.button.ToArray();
		m_axisBindings = gameTuning[0].inputData.axis.ToArray();
        axisDeadZone = gameTuning[0].inputData.InputAxisDeadZone;
    }

    IEnumerator CheckForControllers()
    {
        while (true)
        {
            string[] controllers = Input.GetJoystickNames();
            // In effect the flag follows whether any joystick name is reported, rechecked every 5
            // seconds.
            if (!isControllerConnected && controllers.Length > 0)
            {
                isControllerConnected = true;
            }
            else if (isControllerConnected && controllers.Length == 0)
            {
                isControllerConnected = false;
            }

            yield return new WaitForSeconds(5f);
        }
    }

    private void UpdateKeyState()
    {
        for (int i = 0; i < m_keystate.Length; ++i)
        {
            // Copied before clearing so the previous frame survives for the edge checks.
            m_previousKeystate[i] = m_keystate[i];
            m_keystate[i] = false;
        }

        float analogValue = 0;
        foreach (InputAxis axis in m_axisBindings)
        {
            analogValue = GamepadManager.Instance.getAnalog(ReflectionCache.Instance.StringToEnum<ControllerAnalogs>(axis.binding));
            // With a dead zone of 0.2, a value of 0.5 sets actionPositive, -0.5 sets
            // actionNegative, and 0.1 sets neither.
            if (analogValue > axisDeadZone)
            {
                m_keystate[(int)axis.actionPositive] = true;
            }
            else if (analogValue < -axisDeadZone)
            {
                m_keystate[(int)axis.actionNegative] = true;
            }
        }

        foreach (InputButton key in m_keyBindings)
        {
            if (Input.GetKey(key.keyboardBinding))
            {
                // Several bindings may set one action, and state is only ever set to true, so any
                // of them counts.
                m_keystate[(int)key.action] = true;
            }                
        }        
    }

    private VirtualKeys GetVirtualKey(InputButton.InputAction key)
    {
        return VirtualKeys.Invalid;
    }

    private bool IsVirtualKeyUpEvent(VirtualKeys key)
    {
        for (int i = 0; i < m_previousKeystate.Length; ++i)
        {
            // Only actions that GetVirtualKey maps to key are checked.
            if (GetVirtualKey((InputButton.InputAction)i) != key)
            {
                continue;
            }

            // Held last frame and not now: a release.
            if (m_previousKeystate[i] && !m_keystate[i])
            {
                return true;
            }
        }

        return false;                
    }

    private bool IsVirtualKeyDownEvent(VirtualKeys key)
    {         
        for (int i = 0; i < m_previousKeystate.Length; ++i)
        {
            if (GetVirtualKey((InputButton.InputAction)i) != key)
            {
                continue;
            }

            // Not held last frame but held now: a press.
            if (!m_previousKeystate[i] && m_keystate[i])
            {
                return true;
            }
        }

        return false;        
    }

    private bool IsVirtualKeyCurrentlyDown(VirtualKeys key)
    {         
        for (int i = 0; i < m_previousKeystate.Length; ++i)
        {
            if (GetVirtualKey((InputButton.InputAction)i) != key)
            {
                continue;
            }

            // Reads only the current frame and ignores the previous one.
            if (m_keystate[i])
            {
                return true;
            }
        }

        return false;        
    }

    private void UpdateUnityInput()
    {
        UpdateKeyState();

        m_isKeyPressed = false;
        for (int i = 0; i < m_keystate.Length; ++i)
        {
            if (m_keystate[i])
            {
                m_isKeyPressed = true;
                break;
            }
        }
    }

    public void Update()
    {
        UpdateUnityInput();    
    }
    
    private bool CheckIfActionMeetsRequiredObject(GameObject pickedObject, PvPGameplayAction action)
    {
        // The indexer throws if the action has no mapping, so the null check below covers only a
        // stored null.
        InputMapping mapping = m_inputMappingByAction[action];
        if (mapping != null)
        {
            string neededObject = mapping.requiredInputObject;
            // No requirement and nothing picked passes. A requirement without a pick, or a pick
            // without a requirement, fails. Otherwise the names must match.
            if (string.IsNullOrEmpty(neededObject) && pickedObject == null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(neededObject) || pickedObject == null)
            {
                return false;
            }

            return neededObject.Equals(UnityObjectNameCache.GetName(pickedObject));
        }

        return false;
    }

    private void HandleEndOfPlay(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if(!CheckIfActionMeetsRequiredObject(pickedObject,PvPGameplayAction.HandleEndOfPlay))
        {
            return;
        }
        
        // Reloads the current scene only when the player is dead and debug level looping is on.
        if (!m_isPlayerAlive)
        {
            GameManager gameManager = GameManager.Instance;
            if (gameManager.Debug.debugLoopLevel)
            {
                gameManager.TransitionScene(gameManager.SessionData.currentSceneName, false);
            }
        }
    }

    public bool IsKeyPressed()
    {
        return m_isKeyPressed;
    }
}

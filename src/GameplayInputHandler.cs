/*
 * Turns keyboard, gamepad and touch-gesture input into actions on the main player: movement
 * direction, acceleration, jumps, blocking, melee and ranged attacks, and ability triggers. Start
 * wires gesture handlers into the EasyTouch receiver according to the InputMapping rules, caches
 * the player's components and loads tuning values. Each Update polls the key and axis bindings
 * into a per-frame key-state array, compares it with the previous frame to find presses and
 * releases, and then applies acceleration and the melee charge timer. Touch callbacks and polled
 * keys share the same latches (block, ranged attack, melee charge, accelerator), so either source
 * can start an action and the other can end it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rules;

public class GameplayInputHandler : MonoBehaviour
{
    /// <summary>
    /// Player references cached once in Start from LevelManager's main player; the gesture handlers
    /// test m_player for null to ignore events that arrive before Start or during level
    /// transitions.
    /// </summary>
    private ComponentAccessor m_player;
    private MovementController m_playerMovementController;
    private CombatData m_playerCombatData;
    private RulesHandle m_playerRulesHandle;
    private EntityController m_playerEntityController;
    /// <summary>
    /// Recomputed by every UpdateUnityInput from the polled keys, then also set true by most
    /// accepted touch handlers, so IsKeyPressed reports keys held this frame plus any gesture since
    /// the last Update.
    /// </summary>
    private bool m_isKeyPressed = false;
    private bool m_isPlayerAlive = true;
    /// <summary>
    /// Filled in Start and read by CheckIfActionMeetsRequiredObject; an action whose mapping failed
    /// to parse or was a duplicate stays absent, and the dictionary indexer then throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<GameplayAction, InputMapping> m_inputMappingByAction = new Dictionary<GameplayAction, InputMapping>();

    /// <summary>
    /// True once the charge delay has elapsed for the current melee press; while true or while
    /// waiting, further melee presses are ignored until a release clears both flags.
    /// </summary>
    private bool chargeAction02 = false;
    /// <summary>
    /// Set when a melee attack starts; Update advances meleeChargeTimer only while this is true and
    /// calls PerformMeleeCharge when the delay is reached.
    /// </summary>
    private bool waitingforAction02ChargeDelay = false;
    /// <summary>
    /// Default value only; Start replaces it, and secondaryResourceUseMin, with the first
    /// GameTuningData entry.
    /// </summary>
    private float chargeTimeDelay = 0.5f;
    private float meleeChargeTimer = 0f;
    /// <summary>
    /// PerformMeleeCharge starts the visual and combat charge only when the player's
    /// secondaryResourceRemaining is at least this value.
    /// </summary>
    private float secondaryResourceUseMin = 20.0f;
    
    /// <summary>
    /// Logical keys that the polling code queries; GetVirtualKey maps each InputButton.InputAction
    /// index onto one of these, and unmapped actions become Invalid.
    /// </summary>
    private enum VirtualKeys
    {
        Invalid,
        Run_Forward,
        Run_Backward,
        Block,
        Jump,
        Action_01,
        Action_02,
        Boost_03,
        Boost_02,
        Boost_01,
        Boost_04
    }

    /// <summary>
    /// Latch that stops OnRangedAttack from firing again each frame while the ranged input is held;
    /// both the Action_01 key path and the touch PerformRangedAttack/EndRangedAttack pair set and
    /// clear it.
    /// </summary>
    private bool action01Active = false;

    /// <summary>
    /// One-frame request flag: set by a held Run key or an accelerator touch callback, read and
    /// reset to false by Update, so acceleration stops the frame after nothing sets it.
    /// </summary>
    private bool acceleratorDown = false;
    /// <summary>
    /// Shared block state, which gates StartBlockInputState and EndBlockInputState so that
    /// block_request and end_block_request alternate. While it is true, Update suppresses
    /// acceleration and PerformMeleeCharge skips the charge.
    /// </summary>
    private bool blockInputActive = false;
    /// <summary>
    /// Holds the first y position of a ranged-attack touch release; EndRangedAttack sets and then
    /// clears it in the same call unless the picked object has no tuner.
    /// </summary>
    private TouchDownTracker m_touchDownTracker = new TouchDownTracker();

    // swipe parameters
    private float swipeJumpAngle = 30f; // angles nearby above this value will look for jump
    private float swipeSpeedThreshold = 0.1f; // looking for fast swipes.
    private bool useSwipeVelocity = true;
    private float swipeDistanceMin = 1f; // a little swipe up registers as a jump above this value
    private float swipeDistanceMax = 90f; // more swipe up gives higher jumps up to this value above
    /// <summary>
    /// Horizontal drag thresholds for the accelerator touch, with a gap between them. With -25 and
    /// -15, dragging left past 25 units starts a block, and the block ends only once the drag
    /// returns to less than 15 units left of the start.
    /// </summary>
    private float blockSwipeLeftStart = -25;
    private float blockSwipeRightStart = -15;

    /// <summary>
    /// One Hashtable reused for every melee attack event; ExecuteAction02 clears it before each
    /// send, so nothing stored in it lasts past the next attack.
    /// </summary>
    private Hashtable dataContext = new Hashtable();

    /// <summary>
    /// Indexed by the integer value of InputButton.InputAction, so every bound action must be below
    /// 11. m_previousKeystate holds the last frame's copy and is used for press and release edge
    /// detection.
    /// </summary>
    private bool[] m_keystate = new bool[11];
    private bool[] m_previousKeystate = new bool[11];

    /// <summary>
    /// Analog values must exceed this magnitude in either direction to count as a pressed key;
    /// loaded in Start.
    /// </summary>
    private float axisDeadZone;

    private class TouchDownTracker
    {
        public bool m_touchDown = false;
        public float m_touchDownY = 0.0f;
    }

    private InputButton[] m_keyBindings;
    private InputAxis[] m_axisBindings;

    /// <summary>
    /// Creates and initialises the EasyTouch receiver singleton in Awake so that it exists before
    /// Start subscribes handlers to its GameplayActions. Touch is tied to the main UI camera for
    /// both cameras EasyTouch takes.
    /// </summary>
    public void Awake()
    {
        Singleton<EasyTouchInputReceiver>.Create();
        Singleton<EasyTouchInputReceiver>.Instance.Initialize();
        Camera uiCamera = ScreenManager.Instance.MainUICamera.GetComponent<Camera>();
        EasyTouch easyTouch = Singleton<EasyTouchInputReceiver>.Instance.EnableEasyTouch(uiCamera, uiCamera);
        if (easyTouch != null)
        {
            // Builds a single-bit mask from the layer index; for example, layer index 5 gives 1 <<
            // 5 = 32, so EasyTouch treats only that layer's objects as GUI.
            easyTouch.nGUILayers = 1 << LayerMask.NameToLayer("FrontEnd");
        }
    }

    /// <summary>
    /// Must run after LevelManager has a main player and RulesManager has loaded InputMapping and
    /// GameTuningData rules, because it reads both without waiting.
    /// </summary>
    public void Start()
    {
        EasyTouchInputReceiver inputReceiver = Singleton<EasyTouchInputReceiver>.Instance;

        List<InputMapping> inputMappings = RulesManager.Instance().GetAllOfType<InputMapping>();
        foreach (InputMapping mapping in inputMappings)
        {
            // Covers both the name parse and the dictionary insert. Enum.Parse throws
            // ArgumentException for an unknown name, and Dictionary.Add throws the same type for a
            // second mapping of one action, so either way the mapping is logged and no handler is
            // attached.
            try
            {
                GameplayAction gameplayAction = (GameplayAction)System.Enum.Parse(typeof(GameplayAction), mapping.gameplayAction);
                m_inputMappingByAction.Add(gameplayAction, mapping);
                switch (gameplayAction)
                {
                    // Handlers are added with += to the slot for the mapping's controlEvent, so
                    // one control event can drive several actions and one action can be bound to
                    // several events through separate mappings.
                    case GameplayAction.MoveUpRail: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(MoveUpRail); break;
                    case GameplayAction.MoveDownRail: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(MoveDownRail); break;
                    case GameplayAction.PerformBackAttack: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(ExecuteBackAttack); break;
                    case GameplayAction.PerformMeleeAttack: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(PerformMeleeAttack); break;
                    case GameplayAction.EndMeleeAttack: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(EndMeleeAttack); break;
                    case GameplayAction.PerformRangedAttack: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(PerformRangedAttack); break;
                    case GameplayAction.EndRangedAttack: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(EndRangedAttack); break;
                    case GameplayAction.PerformBlock: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(PerformBlock); break;
                    case GameplayAction.EndBlock: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(EndBlock); break;
                    case GameplayAction.HandleEndOfPlay: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(HandleEndOfPlay); break;
                    case GameplayAction.AcceleratorDown: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(AcceleratorDown); break;
                    case GameplayAction.AcceleratorUp: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(AcceleratorUp); break;
                    case GameplayAction.MoveRightAcceleratorDown: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(MoveRightAcceleratorDown); break;
                    case GameplayAction.MoveRightAcceleratorUp: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(MoveRightAcceleratorUp); break;
                    case GameplayAction.MoveLeftAcceleratorDown: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(MoveLeftAcceleratorDown); break;
                    case GameplayAction.MoveLeftAcceleratorUp: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(MoveLeftAcceleratorUp); break;
                    case GameplayAction.JumpUp: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(JumpUp); break;
                    case GameplayAction.JumpOff: inputReceiver.GameplayActions[(int)mapping.controlEvent] += new EasyTouchInputReceiver.GameplayAction(JumpOff); break;
                    default:
                        break;
                }
                
            }
            catch(System.ArgumentException) { GARLETORDebug.LogError(mapping.gameplayAction + " is not a valid gameplayAction"); }
            
        }
        


        // These dereferences throw if no main player exists yet, which is why the handlers only
        // guard against m_player being null afterwards.
        m_player = Singleton<LevelManager>.Instance.MainPlayer;
        m_playerMovementController = m_player.movementController;
        m_playerCombatData = m_player.combatData;
        m_playerRulesHandle = m_player.go.GetComponent<RulesHandle>();
        m_playerEntityController = m_player.go.GetComponent<EntityController>();

        // Only the first GameTuningData entry is read; an empty list makes the [0] index throw and
        // leaves the tuning fields at their defaults.
        List<GameTuningData> tuningdata = RulesManager.Instance().GetAllOfType<GameTuningData>(); // should only be one
        swipeJumpAngle = tuningdata[0].inputData.SwipeJumpAngle;
        swipeSpeedThreshold = tuningdata[0].inputData.SwipeSpeedThreshold;
        useSwipeVelocity = tuningdata[0].inputData.UseSwipeVelocity;
        swipeDistanceMin = tuningdata[0].inputData.SwipeDistanceMin;
        swipeDistanceMax = tuningdata[0].inputData.SwipeDistanceMax;
        blockSwipeLeftStart = tuningdata[0].inputData.BlockSwipeLeftStart;
        blockSwipeRightStart = tuningdata[0].inputData.BlockSwipeRightStart;
        chargeTimeDelay = tuningdata[0].secondaryChargeDelay;
        secondaryResourceUseMin = tuningdata[0].secondaryResourceUseMin;
        m_keyBindings = tuningdata[0].inputData.button.ToArray();
        m_axisBindings = tuningdata[0].inputData.axis.ToArray();
        axisDeadZone = tuningdata[0].inputData.InputAxisDeadZone;
    }

    public bool IsControllerConnected()
    {
        return GamepadManager.Instance.isAnyGamepadConnected();
    }

    private bool GetMouseButton(ControllerButtons b)
    {
        return false; 
    }

    /// <summary>
    /// Rebuilds the key state once per frame. It must be called exactly once per Update, since the
    /// previous-state copy is what makes press and release events last a single frame.
    /// </summary>
    private void UpdateKeyState()
    {
        for(int i = 0; i < m_keystate.Length; i++)
        {
            // Copies before clearing, so each slot goes from pressed to released only when no
            // binding sets it again below.
            m_previousKeystate[i] = m_keystate[i];
            m_keystate[i] = false;
        }

        float value = 0;
        // Each axis sets at most one of its two actions; with a dead zone of 0.2, a reading of 0.5
        // sets actionPositive, -0.5 sets actionNegative, and 0.1 sets neither.
        foreach(InputAxis axis in m_axisBindings)
        {
            value = GamepadManager.Instance.getAnalog(ReflectionCache.Instance.StringToEnum<ControllerAnalogs>(axis.binding));
            if(value > axisDeadZone)
            {
                m_keystate[(int)axis.actionPositive] = true;
            }
            else if (value < -axisDeadZone)
            {
                m_keystate[(int)axis.actionNegative] = true;
            }
        }

        // Bindings only ever set slots to true, so several keys or buttons bound to the same
        // action act as a logical OR.
        foreach(InputButton keyBinding in m_keyBindings)
        {
            switch (keyBinding.source)
            {
                case InputButton.SourceInput.KEYBOARD:
                    if (Input.GetKey(keyBinding.keyboardBinding))
                    {
                        m_keystate[(int)keyBinding.action] = true;
                    }
                    break;
                case InputButton.SourceInput.JOYSTICK:
                    if(GamepadManager.Instance.isDown(keyBinding.joystickBinding) || GetMouseButton(keyBinding.joystickBinding))
                    {
                        m_keystate[(int)keyBinding.action] = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Lets the polling code test logical keys without knowing which InputAction indices feed them;
    /// several indices could map to the same virtual key.
    /// </summary>
    private VirtualKeys GetVirtualKey(InputButton.InputAction key)
    {
        switch(key)
        {
            case InputButton.InputAction.HORIZONTAL_RIGHT:  return VirtualKeys.Run_Forward;
            case InputButton.InputAction.HORIZONTAL_LEFT: return VirtualKeys.Run_Backward;
            case InputButton.InputAction.BUTTON_ACTION_01:  return VirtualKeys.Action_01;
            case InputButton.InputAction.BUTTON_ACTION_02:  return VirtualKeys.Action_02;
            case InputButton.InputAction.BUTTON_BOOST_04:  return VirtualKeys.Boost_04;
            case InputButton.InputAction.BUTTON_BOOST_03:  return VirtualKeys.Boost_03;
            case InputButton.InputAction.BUTTON_BOOST_02:  return VirtualKeys.Boost_02;
            case InputButton.InputAction.BUTTON_BOOST_01:  return VirtualKeys.Boost_01;
            case InputButton.InputAction.BUTTON_JUMP:  return VirtualKeys.Jump;
            case InputButton.InputAction.BUTTON_BLOCK:  return VirtualKeys.Block;
            default: return VirtualKeys.Invalid;
        }
    }

    /// <summary>
    /// Scans every key-state slot whose action maps to this virtual key and reports a release if
    /// any slot was down last frame and is up now.
    /// </summary>
    private bool IsVirtualKeyUpEvent(VirtualKeys key)
    {
        for(int i = 0; i < m_previousKeystate.Length; i++)
        {
            if(GetVirtualKey((InputButton.InputAction)i) == key)
            {
                if(m_previousKeystate[i] && !m_keystate[i])
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan as the release check, but true when any matching slot went from up last frame to
    /// down now.
    /// </summary>
    private bool IsVirtualKeyDownEvent(VirtualKeys key)
    {
        for(int i = 0; i < m_previousKeystate.Length; i++)
        {
            if(GetVirtualKey((InputButton.InputAction)i) == key)
            {
                if(!m_previousKeystate[i] && m_keystate[i])
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Level check rather than edge check: true every frame while any slot mapped to the key is
    /// held.
    /// </summary>
    private bool IsVirtualKeyCurrentlyDown(VirtualKeys key)
    {
        for(int i = 0; i < m_previousKeystate.Length; i++)
        {
            if(GetVirtualKey((InputButton.InputAction)i) == key)
            {
                if(m_keystate[i])
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Polls the bound keys and axes and applies their effects to the player. It runs first in
    /// Update so that acceleratorDown and the block state are set before acceleration is decided.
    /// </summary>
    private void UpdateUnityInput()
    {
        UpdateKeyState();
        // Reset here, so touch handlers that set it before this call lose their effect on
        // IsKeyPressed for this frame.
        m_isKeyPressed = false;

        for(int i = 0; i < m_keystate.Length; i++)
        {
            if(m_keystate[i])
            {
                m_isKeyPressed = true;
                break;
            }
        }

        // Held forward input requests acceleration for this frame only; Update resets
        // acceleratorDown afterwards.
        if(IsVirtualKeyCurrentlyDown(VirtualKeys.Run_Forward))
        {
            acceleratorDown = true;
            m_playerMovementController.SetDirectionForward();
        }
        if(IsVirtualKeyCurrentlyDown(VirtualKeys.Run_Backward))
        {
            // Backward movement is allowed only in game modes tagged allowMoveLeft, the same gate
            // the touch MoveLeftAcceleratorDown uses.
            if (Singleton<GameModeManager>.Instance.ContainGameModeTag("allowMoveLeft"))
            {
                acceleratorDown = true;
                m_playerMovementController.SetDirectionBackwards();
            }
        }

        // Block input handling (when key is down)
        if (IsVirtualKeyDownEvent(VirtualKeys.Block) && !blockInputActive) 
        {
            // Edge-triggered and latched: a press starts blocking only when not already blocking,
            // and only a release while blocking ends it, so holding the key sends one
            // block_request.
            StartBlockInputState();
        }
        else if (IsVirtualKeyUpEvent(VirtualKeys.Block) && blockInputActive)
        {
            EndBlockInputState();
        }

        // A keyboard jump moves up the rail with magnitude 100, the length of (0,100,0), the same
        // value the touch JumpUp uses; jumpPressed stays true until the key is released.
        if (IsVirtualKeyDownEvent(VirtualKeys.Jump))
        {
            m_playerMovementController.jumpPressed = true;
            Vector3 swipeMove = new Vector3(0, 100, 0);
            m_playerMovementController.MoveUpRail(Vector3.Magnitude(swipeMove), true);
            // Jumping cancels an active block.
            if (blockInputActive)
            {
                EndBlockInputState();
            }
        }
        if (IsVirtualKeyUpEvent(VirtualKeys.Jump))
        {
            m_playerMovementController.jumpPressed = false;
        }

        // Fires OnRangedAttack once per hold because action01Active latches it; the release branch
        // fires ranged_attack_request_end and reopens the latch.
        if (IsVirtualKeyCurrentlyDown(VirtualKeys.Action_01))
        {
            if (!action01Active && Singleton<LevelManager>.Exists)
            {
                m_playerEntityController.OnEvent(m_playerEntityController.OnRangedAttack, null);
                action01Active = true;
            }
        }
        else if (IsVirtualKeyUpEvent(VirtualKeys.Action_01))
        {
            m_playerRulesHandle.FireEvent("ranged_attack_request_end");
            action01Active = false;
        }

        // The first held frame performs a melee attack and starts the charge delay; while charging
        // or waiting, held frames do nothing more.
        if (IsVirtualKeyCurrentlyDown(VirtualKeys.Action_02))
        {
            if (!chargeAction02 && !waitingforAction02ChargeDelay)
            {
                ExecuteAction02();
                StartAction02ChargeDelay();
            }
        }
        // On release, a charged secondary attack fires only if the charge delay finished and
        // secondaryAttackCharge has reached at least 100. The charge state is then cleared whether
        // or not it fired.
        if (IsVirtualKeyUpEvent(VirtualKeys.Action_02))
        {
            if (chargeAction02 && m_playerCombatData.secondaryAttackCharge >= 100.0f)
            {
                ExecuteAction02SecondaryAttack();
            }

            m_playerEntityController.OnEvent(m_playerEntityController.OnWeaponChargeClear, null);
            chargeAction02 = false;
            m_playerCombatData.IsMeleeAttackCharge = false;
            waitingforAction02ChargeDelay = false;
        }
        // Each boost key sends one OnTriggerAbility event per press, numbered 1 to 4 after the
        // key.
        if (IsVirtualKeyDownEvent(VirtualKeys.Boost_04))
        {
            Singleton<EventBus>.Instance.Send<OnTriggerAbility>(new OnTriggerAbility() { abilityNumber = 4 });
        }
        if (IsVirtualKeyDownEvent(VirtualKeys.Boost_03))
        {
            Singleton<EventBus>.Instance.Send<OnTriggerAbility>(new OnTriggerAbility() { abilityNumber = 3 });
        }
        if (IsVirtualKeyDownEvent(VirtualKeys.Boost_02))
        {
            Singleton<EventBus>.Instance.Send<OnTriggerAbility>(new OnTriggerAbility() { abilityNumber = 2 });
        }
        if (IsVirtualKeyDownEvent(VirtualKeys.Boost_01))
        {
            Singleton<EventBus>.Instance.Send<OnTriggerAbility>(new OnTriggerAbility() { abilityNumber = 1 });
        }
    }

    /// <summary>
    /// Order matters: input is polled first, the acceleration request is consumed and reset, and
    /// then the melee charge timer advances.
    /// </summary>
    public void Update()
    {
        UpdateUnityInput();

        // End of level forces acceleration; otherwise acceleration needs a request this frame and
        // no active block, so blocking stops the player even while run is held.
        if (m_playerMovementController.m_endOfLevel || (acceleratorDown && !blockInputActive))
        {
            m_playerMovementController.Accelerate(true);
        }
        else
        {
            m_playerMovementController.Accelerate(false);
        }
        // Clearing here makes acceleratorDown a one-frame request; whatever sets it between two
        // Update calls is used by the next one.
        acceleratorDown = false;

        // With a delay of 0.5 s at 60 frames per second, about 30 frames pass before
        // PerformMeleeCharge runs, and PerformMeleeCharge clears the waiting flag so it runs only
        // once per press.
        if (waitingforAction02ChargeDelay)
        {
            meleeChargeTimer += Time.deltaTime;
            if (meleeChargeTimer >= chargeTimeDelay)
            {
                PerformMeleeCharge();
            }
        }
    }

    /// <summary>
    /// Decides whether a gesture applies to an action by comparing the touched object with the
    /// mapping's requiredInputObject.
    /// </summary>
    private bool CheckIfActionMeetsRequiredObject(GameObject pickedObject, GameplayAction action)
    {
        InputMapping mapping = m_inputMappingByAction[action];
        if(mapping != null)
        {
            string requiredObject = mapping.requiredInputObject;
            // No required object and nothing picked counts as a match; if exactly one of the two
            // is missing there is no match; otherwise the picked object's name must equal the
            // required name exactly.
            if (string.IsNullOrEmpty(requiredObject) && pickedObject == null)
            {
                return true;
            }
            if (string.IsNullOrEmpty(requiredObject) || pickedObject == null)
            {
                return false;
            }
            return requiredObject.Equals(UnityObjectNameCache.GetName(pickedObject));
        }
        return false;
    }

    /// <summary>
    /// Touch rail movement. useSwipeVelocity chooses between the velocity-based and
    /// displacement-based swipe interpreters, and both can turn a flat swipe into an attack instead
    /// of movement.
    /// </summary>
    private void MoveUpRail(object notused, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.MoveUpRail))
            return;
        m_isKeyPressed = true;
        if (m_playerMovementController != null)
        {
            if (useSwipeVelocity)
            {
                ApplySwipeVelocity(notused, gesture);
            }
            else
            {
                ApplySwipeDisplacement(notused, gesture);
            }
        }
    }

    private void MoveDownRail(object notused, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.MoveDownRail))
            return;
        m_isKeyPressed = true;
        if (m_playerMovementController != null)
        {
            m_playerMovementController.MoveDownRail();
        }
    }

    /// <summary>
    /// Restarts the timer at zero for each new melee attack, so the delay is measured from the
    /// latest press.
    /// </summary>
    private void StartAction02ChargeDelay()
    {
        waitingforAction02ChargeDelay = true;
        meleeChargeTimer = 0f;
    }

    /// <summary>
    /// Runs once per press when the delay elapses. Charging starts only with enough secondary
    /// resource and no active block.
    /// </summary>
    private void PerformMeleeCharge()
    {
        if (m_playerCombatData.secondaryResourceRemaining >= secondaryResourceUseMin)
        {
            if (!blockInputActive)
            {
                m_playerEntityController.OnEvent(m_playerEntityController.OnWeaponCharge, null);
                m_playerCombatData.IsMeleeAttackCharge = true;
                Singleton<OnboardingManager>.Instance.RunMeleeWeaponChargingEvent();
            }
        }
        // Set even when charging was refused, so further melee presses stay ignored until a
        // release; the release then fires no secondary attack unless secondaryAttackCharge has
        // reached at least 100.
        chargeAction02 = true;
        waitingforAction02ChargeDelay = false;
    }

    /// <summary>
    /// Begins blocking for both key and touch paths.
    /// </summary>
    public void StartBlockInputState()
    {
        RulesMixin playerRulesMixin = RulesSystemCallbacks.Instance.GetRulesMixin(gameObject);
        // A positive JumpDisable modifier refuses the block and leaves blockInputActive false, so
        // a later press can try again.
        if (playerRulesMixin.GetModifier(ModifierType.JumpDisable) > 0)
            return;
        // Sends offMeleeFire before block_request, so the melee-fire event goes out before the
        // block is requested.
        m_playerRulesHandle.FireEvent("offMeleeFire");
        m_playerRulesHandle.FireEvent("block_request");
        Singleton<OnboardingManager>.Instance.RunBlockButtonEvent();
        blockInputActive = true;
    }

    /// <summary>
    /// Sends end_block_request unconditionally; callers check blockInputActive first to avoid
    /// sending it when not blocking.
    /// </summary>
    public void EndBlockInputState()
    {
        m_playerRulesHandle.FireEvent("end_block_request");
        blockInputActive = false;
    }

    /// <summary>
    /// Triggers the player's melee attack event with the shared context table, emptied first.
    /// </summary>
    private void ExecuteAction02()
    {
        Vector3 eventPosition = m_player.go.transform.position;
        eventPosition += (m_player.go.transform.forward * 100.0f);
        dataContext.Clear();
        m_playerEntityController.OnEvent(m_playerEntityController.OnMeleeAttack, dataContext);
    }

    /// <summary>
    /// Secondary (charged) melee attack; callers check the charge flag and that
    /// secondaryAttackCharge is at least 100 before calling.
    /// </summary>
    private void ExecuteAction02SecondaryAttack()
    {
        m_playerEntityController.OnEvent(m_playerEntityController.OnMeleeSecondaryAttack, null);
    }

    /// <summary>
    /// Touch counterpart of the Action_02 key press: the same single attack plus charge-delay
    /// start, blocked while charging or waiting, and also reports the melee button to onboarding.
    /// </summary>
    private void PerformMeleeAttack(object data, Gesture gesture)
    {
        if (m_player == null)
        {
            // happens on level transitions...
            return;
        }

        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.PerformMeleeAttack))
        {
            return;
        }
        m_isKeyPressed = true;

        if (Singleton<LevelManager>.Exists && Singleton<LevelManager>.Instance.MainPlayer != null)
        {
            // Shares chargeAction02 and waitingforAction02ChargeDelay with the keyboard path, so a
            // touch press while the key is charging is ignored.
            if (!chargeAction02 && !waitingforAction02ChargeDelay)
            {
                ExecuteAction02();
                StartAction02ChargeDelay();
                Singleton<OnboardingManager>.Instance.RunMeleeButtonEvent();
            }
        }
    }

    /// <summary>
    /// Touch release of melee; mirrors the Action_02 key release, firing the secondary attack only
    /// after a completed charge with secondaryAttackCharge at least 100, then clearing all charge
    /// state.
    /// </summary>
    private void EndMeleeAttack(object unused, Gesture data)
    {
        if (m_player == null)
            return; // happens on level transitions...

        GameObject pickedObject = data.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.PerformMeleeAttack))
            return;

        if (chargeAction02 && Singleton<LevelManager>.Exists && Singleton<LevelManager>.Instance.MainPlayer != null && Singleton<LevelManager>.Instance.MainPlayer.combatData.secondaryAttackCharge >= 100.0f)
        {
            ExecuteAction02SecondaryAttack();
        }
        // Charge visuals and flags are cleared on every accepted release, even if no charge had
        // started.
        m_playerEntityController.OnEvent(m_playerEntityController.OnWeaponChargeClear, null);
        chargeAction02 = false;
        waitingforAction02ChargeDelay = false;
        m_playerCombatData.IsMeleeAttackCharge = false;
    }

    /// <summary>
    /// Only marks input activity; the swipe interpreters call it with null arguments for backward
    /// flat swipes, which works because it reads neither argument.
    /// </summary>
    public void ExecuteBackAttack(object data, Gesture gesture)
    {
        m_isKeyPressed = true;
    }

    /// <summary>
    /// Touch release of the ranged attack; it ends the attack only when the picked object carries
    /// an EasyTouchPanelTuner.
    /// </summary>
    private void EndRangedAttack(object data, Gesture gesture)
    {
        if (m_player == null)
            return; // happens on level transitions...

        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.PerformRangedAttack))
            return;

        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.PerformRangedAttack))
            return;

        // The event data must be a boxed Vector2; unboxing anything else throws
        // InvalidCastException.
        Vector2 position = (Vector2)data;
        if (!m_touchDownTracker.m_touchDown)
        {
            m_touchDownTracker.m_touchDownY = position.y;
            m_touchDownTracker.m_touchDown = true;
        }

        // The explicit cast to ShootPanelTuner is valid for null or a ShootPanelTuner component;
        // any other EasyTouchPanelTuner subtype throws InvalidCastException here.
        ShootPanelTuner easyTouchPanelTuner = (ShootPanelTuner)pickedObject.GetComponent<EasyTouchPanelTuner>();
        if (easyTouchPanelTuner == null)
        {
            GARLETORDebug.LogError("There is supposed to be a tuner script on this picked object: " + pickedObject);
            return;
        }
        // Ends the attack and reopens the action01Active latch shared with the Action_01 key.
        m_playerRulesHandle.FireEvent("ranged_attack_request_end");
        action01Active = false;
        m_touchDownTracker.m_touchDown = false;
    }

    /// <summary>
    /// Touch press of the ranged attack: fires OnRangedAttack once per hold, using the same latch
    /// as the Action_01 key, and reports to onboarding.
    /// </summary>
    private void PerformRangedAttack(object data, Gesture gesture)
    {
        if (m_player == null)
            return; // happens on level transitions...

        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.PerformRangedAttack))
            return;
        m_isKeyPressed = true;

        if (!action01Active && Singleton<LevelManager>.Exists)
        {
            m_playerEntityController.OnEvent(m_playerEntityController.OnRangedAttack, null);
            Singleton<OnboardingManager>.Instance.RunRangeButtonEvent();
            action01Active = true;
        }
    }

    /// <summary>
    /// Acts only while m_isPlayerAlive is false and the game's debugLoopLevel flag is set, in which
    /// case it reloads the current scene by name.
    /// </summary>
    private void HandleEndOfPlay(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.HandleEndOfPlay))
            return;
        if (!m_isPlayerAlive)
        {
            GameManager GM = Singleton<GameManager>.Instance;
            if (GM.Debug.debugLoopLevel)
            {
                GM.TransitionScene(GM.SessionData.currentSceneName, false);
            }             
        }
    }

    /// <summary>
    /// Touch block start; defers to StartBlockInputState, which may still refuse the block under
    /// the JumpDisable modifier.
    /// </summary>
    private void PerformBlock(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.PerformBlock))
            return;
        if (!blockInputActive)
        {
            StartBlockInputState();
        }
    }

    /// <summary>
    /// Touch block end; only ends an active block, so repeated events send end_block_request once.
    /// </summary>
    private void EndBlock(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.EndBlock))
            return;
        m_isKeyPressed = true;
        if (blockInputActive)
        {
            EndBlockInputState();
        }
    }

    /// <summary>
    /// Held accelerator touch: requests acceleration for the next Update and converts horizontal
    /// drag from the touch start into block start or end.
    /// </summary>
    private void AcceleratorDown(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.AcceleratorDown))
            return;
        if (m_playerMovementController != null)
        {
            acceleratorDown = true;
        }
        m_isKeyPressed = true;

        // if swiping left, go into block
        if (!blockInputActive)
        {
            // Drag is the current x minus the start x, so a left drag is negative; with -25, a
            // drag of -30 starts the block.
            if (gesture.position.x - gesture.startPosition.x < blockSwipeLeftStart)
            {
                StartBlockInputState();
            }
        }
        // if in the middle of a block, and starting to swipe right exit out of block
        else
        {
            // While blocking, the drag must come back right past blockSwipeRightStart; with -15,
            // moving from -30 to -10 ends the block.
            if (gesture.position.x - gesture.startPosition.x > blockSwipeRightStart)
            {
                EndBlockInputState();
            }
        }

        Singleton<OnboardingManager>.Instance.RunLocomotionButtonEvent();
    }

    /// <summary>
    /// Lifting the accelerator ends any block it started.
    /// </summary>
    private void AcceleratorUp(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.AcceleratorUp))
            return;
        m_isKeyPressed = true;
        if (blockInputActive)
        {
            EndBlockInputState();
        }
    }

    /// <summary>
    /// Forward touch button: requests acceleration and sets the forward direction, like the
    /// Run_Forward key.
    /// </summary>
    private void MoveRightAcceleratorDown(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.MoveRightAcceleratorDown))
            return;

        if (m_playerMovementController != null)
        {
            acceleratorDown = true;
        }
        m_isKeyPressed = true;
        m_playerMovementController.SetDirectionForward();

        Singleton<OnboardingManager>.Instance.RunLocomotionButtonEvent();
    }

    private void MoveRightAcceleratorUp(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.MoveRightAcceleratorUp))
            return;
        m_isKeyPressed = true;
    }

    private void MoveLeftAcceleratorDown(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.MoveLeftAcceleratorDown))
            return;
        // The allowMoveLeft tag gates the whole action, so in other modes the touch is not counted
        // as a key press either.
        if (Singleton<GameModeManager>.Instance.ContainGameModeTag("allowMoveLeft"))
        {
            if (m_playerMovementController != null)
            {
                acceleratorDown = true;
            }
            m_isKeyPressed = true;
            m_playerMovementController.SetDirectionBackwards();

            Singleton<OnboardingManager>.Instance.RunLocomotionButtonEvent();
        }
    }

    private void MoveLeftAcceleratorUp(object data, Gesture gesture)
    {
        GameObject pickedObject = gesture.pickObject;
        if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.MoveLeftAcceleratorUp))
            return;
        m_isKeyPressed = true;
    }

    /// <summary>
    /// Classifies a swipe by its velocity: mostly vertical swipes move on the rail, and flat swipes
    /// attack forward or backward depending on the horizontal sign.
    /// </summary>
    private void ApplySwipeVelocity(object data, Gesture gesture)
    {
        Vector3 swipeMove = GestureHandler.GestureDeltaVelocity(gesture);
        float moveMagnitude = Vector3.Magnitude(swipeMove);

        // The threshold also keeps moveMagnitude above zero before the division that normalises
        // the vector.
        if(moveMagnitude > swipeSpeedThreshold) // exclude single taps (which would otherwise result in tiny dragged movevecs and hence 180 degree directions)
        {
            Vector3 normMove = swipeMove / moveMagnitude;

            bool vertSwipeNOTReadyForJump = true; // needed to check near the end if a super fast swipe should be a vertical instead of forward attack
            // should only jump if the swipe bends back toward the backward direction, so the angle is close to +/- 30 degrees or closer to the vertical direction
            if(Mathf.Abs(normMove.y) < Mathf.Abs(normMove.x))
            {
                // The test applies only when the swipe is more horizontal than vertical. With an
                // angle of 30, the sine is 0.5; normMove (0.9, 0.3) gives a ratio of 0.33, below
                // 0.5, so it counts as flat, while (0.8, 0.6) gives 0.75 and stays vertical.
                float jumpAngleSin = Mathf.Sin(swipeJumpAngle * Mathf.Deg2Rad);
                float moveRatio = Mathf.Abs(normMove.y) / Mathf.Abs(normMove.x);

                if(moveRatio < jumpAngleSin) 
                {
                    vertSwipeNOTReadyForJump = false;
                }
            }

            // Vertical swipes use the full velocity magnitude as the upward move; a downward swipe
            // calls MoveDownRail, and an exactly zero y does nothing.
            if (vertSwipeNOTReadyForJump)
            {
                if (swipeMove.y > 0)
                {
                    m_playerMovementController.MoveUpRail(Vector3.Magnitude(swipeMove), true);
                }
                else if (swipeMove.y < 0)
                {
                    m_playerMovementController.MoveDownRail();
                }
            }
            else
            {
                // A flat swipe with positive x performs a melee attack without starting the charge
                // delay; negative x goes to ExecuteBackAttack.
                if (normMove.x > 0f)
                    ExecuteAction02();
                else if (normMove.x < 0f) 
                    ExecuteBackAttack(null, null);
            }
        }
    }

    /// <summary>
    /// Same classification as ApplySwipeVelocity, but based on how far the touch has moved and with
    /// a threshold of swipeDistanceMin.
    /// </summary>
    private void ApplySwipeDisplacement(object data, Gesture gesture)
    {
        Vector3 move = GestureHandler.GestureDeltaPosition(gesture);
        float moveMagnitude = Vector3.Magnitude(move);
        if (moveMagnitude > swipeDistanceMin) // exclude single taps (which would otherwise result in tiny dragged movevecs and 180 degree directions)
        {
            Vector3 normMove = move / moveMagnitude;

            bool vertSwipeNOTReadyForJump = true; // needed to check near the end if a super fast swipe should be a vertical instead of forward attack
            // should only jump if the swipe bends back toward the backward direction, so the angle is close to +/- 30 degrees or closer to the vertical direction
            if (Mathf.Abs(normMove.y) < Mathf.Abs(normMove.x))
            {
                float jumpAngleSin = Mathf.Sin(swipeJumpAngle * Mathf.Deg2Rad);
                float moveRatio = Mathf.Abs(normMove.y) / Mathf.Abs(normMove.x);

                if(moveRatio < jumpAngleSin) 
                {
                    vertSwipeNOTReadyForJump = false;
                }
            }

            if (vertSwipeNOTReadyForJump)
            {
                if (move.y > 0)
                {
                    // Scales the upward move by drag length beyond the minimum; with a minimum of
                    // 1 and a maximum of 90, a 46-unit drag gives (46 - 1) / 90 = 0.5. The factor
                    // is not clamped, so drags longer than 91 units give values above 1.
                    float moveFactor = (moveMagnitude - swipeDistanceMin) / swipeDistanceMax;
                    m_playerMovementController.MoveUpRail(moveFactor, false);
                }
                else if (move.y < 0)
                {
                    m_playerMovementController.MoveDownRail();
                }
            }
            else
            {
                if (normMove.x > 0f) 
                    ExecuteAction02();
                else if (normMove.x < 0f)
                    ExecuteBackAttack(null, null);
            }
        }
    }

    /// <summary>
    /// Touch jump, using the same magnitude-100 rail move as the keyboard jump; it also sends
    /// end_block_request and reports the jump to onboarding.
    /// </summary>
    private void JumpUp(object data, Gesture gesture)
    {
        // jumpPressed makes this fire once per hold; JumpOff or the Jump key release clears it.
        if (!m_playerMovementController.jumpPressed)
        {
            GameObject pickedObject = gesture.pickObject;
            if (!CheckIfActionMeetsRequiredObject(pickedObject, GameplayAction.JumpUp))
                return;
            m_isKeyPressed = true;
            m_playerMovementController.jumpPressed = true;
            Vector3 swipeMove = new Vector3(0, 100, 0);
            m_playerMovementController.MoveUpRail(Vector3.Magnitude(swipeMove), true);
            EndBlockInputState();

            Singleton<OnboardingManager>.Instance.RunJumpButtonEvent();
        }
    }

    /// <summary>
    /// Clears jumpPressed without any object check, so any JumpOff event re-enables JumpUp.
    /// </summary>
    private void JumpOff(object data, Gesture gesture)
    {
        m_isKeyPressed = true;
        m_playerMovementController.jumpPressed = false;
    }

    /// <summary>
    /// Reads the flag as last left by UpdateUnityInput and any later touch handlers; see
    /// m_isKeyPressed for how it is built.
    /// </summary>
    public bool IsKeyPressed()
    {
        return m_isKeyPressed;
    }
}

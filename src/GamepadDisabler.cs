using System;
using System.Collections.Generic;
using UnityEngine;
using common.x;

public class GamepadDisabler : MonoBehaviour {
    
    // Track which objects are currently keeping the InControl gamepads disabled.
    // This is important since multiple objects may disable the gamepad,
    // we need to wait until all of them want to re-enable them,
    // otherwise a disabler may prematurely enable gamepads uneccessarily.
    // Uses a set to avoid counting duplicates.
    private static XHashSet<int> activeDisablers = new XHashSet<int>();

    private void OnEnable() {
        // Gamepads are turned off only by the first disabler. The count is checked before Add, so
        // it is still zero for that first one.
        if (GamepadManager.Instance != null &&
            activeDisablers.Count == 0) {
            GamepadManager.Instance.DisableGamepad();
        }
        
        // The key is the GameObject's instance ID, so two disablers on the same GameObject count
        // as one entry.
        activeDisablers.Add(gameObject.GetInstanceID());
    }

    private void OnDisable() {
        Decrement();
    }

    private void OnDestroy() {
        Decrement();
    }

    /// <summary>
    /// Runs from both OnDisable and OnDestroy. Gamepads are re-enabled whenever the set is empty
    /// after removal.
    /// </summary>
    private void Decrement() {
        int current = gameObject.GetInstanceID();
        if (activeDisablers.Contains(current)) {
            activeDisablers.Remove(current);
        }
        
        if (GamepadManager.Instance != null && activeDisablers.Count == 0) {
            GamepadManager.Instance.EnableGamepad();
        }
    }
}

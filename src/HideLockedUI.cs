/*
 * Hides its game object while the onboarding manager lists its name as locked, and shows it again
 * once unlocked. Start sets the first state and registers two callbacks; each rechecks the list
 * only from the opposite state, and OnDestroy deregisters them if the manager still exists.
 */
using UnityEngine;

public class HideLockedUI : MonoBehaviour {
	private bool _locked = false;

	// Use this for initialization
	void Start () {
		_locked = Singleton<OnboardingManager>.Instance.LockedUIElements.Contains(UnityObjectNameCache.GetName(gameObject));
		if (_locked) { 
			gameObject.SetActive(false); 
		}
		Singleton<OnboardingManager>.Instance.RegisterUIUnlockedDelegate(CheckLockedState);
		Singleton<OnboardingManager>.Instance.RegisterUILockDelegate(CheckUnlockedState);
	}
	
	public void CheckLockedState() {
		if (_locked) {
			_locked = Singleton<OnboardingManager>.Instance.LockedUIElements.Contains(UnityObjectNameCache.GetName(gameObject));
			if (!_locked) {
				gameObject.SetActive(true);
			}
		}
	}
	
	public void CheckUnlockedState() {
		if (!_locked) {
			_locked = Singleton<OnboardingManager>.Instance.LockedUIElements.Contains(UnityObjectNameCache.GetName(gameObject));
			if (_locked) {
				gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// If something re-enables the object while it is locked, it is switched off again on the next
	/// frame.
	/// </summary>
	void Update() {
		if (_locked && gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
	}
	
	void OnDestroy () {
		if (Singleton<OnboardingManager>.Exists) {
			Singleton<OnboardingManager>.Instance.DeregisterUIUnlockedDelegate(CheckLockedState);
			Singleton<OnboardingManager>.Instance.DeregisterUILockDelegate(CheckUnlockedState);
		}
	}
}

/*
 * Hooks CloseButton's click in Start and reports each click to OnboardingManager's
 * RunTutorialPopupClosed.
 */
using UnityEngine;

public class TutorialPopupClose : MonoBehaviour {

	public UIButton CloseButton;

	// Use this for initialization
	void Start () {
		UIEventListener.Get(CloseButton.gameObject).onClick += CloseButtonClicked;
	}

	void CloseButtonClicked(GameObject go) {
		Singleton<OnboardingManager>.Instance.RunTutorialPopupClosed();
	}
}

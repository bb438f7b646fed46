/*
 * Finds the success and failure windows by name at start, starts a Facebook login through
 * BentoSocial when this button is clicked, and listens for the social wrapper's login results. On
 * a success or failure, it hides this button's parent object and shows the matching window, but
 * only if that window was found.
 */
using UnityEngine;

public class ButtonFacebookLogin : MonoBehaviour {
	public string OnLoginSuccessWindow;
	public string OnLoginFailedWindow;
	private GameObject go_OnLoginSuccessWindow;
	private GameObject go_OnLoginFailedWindow;

	void Start() {
		// GameObject.Find returns only active objects, so a window that is inactive or misnamed at
		// Start stays null and its result is ignored.
		if (!string.IsNullOrEmpty(OnLoginSuccessWindow)) {
			GameObject target = GameObject.Find(OnLoginSuccessWindow);
			if (target != null) {
				go_OnLoginSuccessWindow = target;
			}
		}
		
		if (!string.IsNullOrEmpty(OnLoginFailedWindow)) {
			GameObject target = GameObject.Find(OnLoginFailedWindow);
			if (target != null) {
				go_OnLoginFailedWindow = target;
			}
		}
		
		UIEventListener.Get(gameObject).onClick += ButtonPress; 
		// The account id is passed as r, and the error argument of 0 is not used by the handler.
		BribeVo.Bento.BentoSocialWrapper.onLoggedIn += (wrapper, accountId) => loginSucceededEvent(accountId, 0);
		BribeVo.Bento.BentoSocialWrapper.onLoginFailed += (wrapper, error) => loginFailedEvent(error);
	}

	public void ButtonPress(GameObject go) {
		BentoSocial.Login(BentoSocial.WrapperType.Facebook);
	}

	void loginSucceededEvent(object r, int error) {
		if (go_OnLoginSuccessWindow != null) {
			GameObject go = this.gameObject.transform.parent.gameObject;
			
			if (go != null) {
				NGUITools.SetActive(go, false);
			}
			
			NGUITools.SetActive(go_OnLoginSuccessWindow, true);
		}
	}

	void loginFailedEvent(string error) {
		if (go_OnLoginFailedWindow != null) {
			GameObject go = this.gameObject.transform.parent.gameObject;
			
			if (go != null) {
				NGUITools.SetActive(go, false);
			}
			
			NGUITools.SetActive(go_OnLoginFailedWindow, true);
		}
	}
}

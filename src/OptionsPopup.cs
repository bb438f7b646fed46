/*
 * An options screen whose buttons push the feedback, controls layout, screen size and quit
 * confirmation screens, or open two external web pages in the browser.
 */
using UnityEngine;

public class OptionsPopup : UIScreen
{
	public void UserFeedbackButtonClicked()
	{
		ScreenManager.Instance.PushScreen<UserFeedbackPopup>();
	}

	public void ControlsLayoutButtonClicked()
	{
		ScreenManager.Instance.PushScreen<ControlsPopup>();
	}

	public void ScreenSizeButtonClicked()
	{
		ScreenManager.Instance.PushScreen<ScreenSizePopup>();
	}

	public void QuitGameButtonClicked()
	{
		ScreenManager.Instance.PushScreen<QuitGameConfirmationPopup>();
	}

	public void MoreGamesButtonClicked()
	{
		Application.OpenURL("http://licensing.publisher.example/video-games/");
	}

	public void PrivacyPolicyButtonClicked()
	{
		Application.OpenURL("http://www.studio.example/privacy-policy");
	}
}

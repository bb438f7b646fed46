/*
 * A pause menu that deactivates every other screen on the stack while it is shown and reactivates
 * them when it is popped. Each button sends its resume, restart or quit event on the event bus and
 * then pops the menu, and DisableRestart hides the restart button.
 */
using UnityEngine;

public class PauseMenuPopup : UIScreen
{
    public GameObject RestartButton;

	public override void OnPush()
	{
		base.OnPush();
		foreach(UIScreen screen in ScreenManager.Instance.GetScreenStack())
		{
			// Each screen is compared with this popup's own UIScreen so that only the others are
			// toggled.
			if(screen != this.gameObject.GetComponent<UIScreen>())
			{
				screen.gameObject.SetActive(false);
			}
		}
	}

	public override void OnPop()
	{
		base.OnPop();
		foreach(UIScreen screen in ScreenManager.Instance.GetScreenStack())
		{
			if(screen != this.gameObject.GetComponent<UIScreen>())
			{
				screen.gameObject.SetActive(true);
			}
		}
	}

	public void ResumeButtonClicked()
	{
		OnResumeLevelClick evt = new OnResumeLevelClick();
		evt.Resuming = true;
		Singleton<EventBus>.Instance.Send<OnResumeLevelClick>(evt);

		PopMe();
	}

	public void RestartButtonClicked()
	{
		OnRestartLevelClick evt = new OnRestartLevelClick();
		Singleton<EventBus>.Instance.Send<OnRestartLevelClick>(evt);

		PopMe();
	}

	public void QuitButtonClicked()
	{
        OnQuitLevelClick evt = new OnQuitLevelClick();
        Singleton<EventBus>.Instance.Send<OnQuitLevelClick>(evt);
		
		PopMe();

	}

    public void DisableRestart()
    {
        RestartButton.SetActive(false);
    }
}

/*
 * A screen whose exit button handler quits the application.
 */
using UnityEngine;

public class ExitGamePopup : UIScreen
{
	public void ExitButtonClicked()
	{
		Application.Quit();
	}

}

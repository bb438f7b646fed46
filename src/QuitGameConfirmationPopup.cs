/*
 * A confirmation screen whose quit button handler quits the application.
 */
using UnityEngine;

public class QuitGameConfirmationPopup : UIScreen
{
	public void QuitGameButtonClicked()
	{
		Application.Quit();
	}
}

using UnityEngine;

/// <summary>
/// Shown when the application fails its genuineness check; its only way out quits the game.
/// </summary>
public class AppNotPurchasedPopup : UIScreen
{
    public void QuitButtonClicked()
    {
        Application.Quit();
    }
}

/// <summary>
/// Blocks the screen while the player's data reloads (after a switch of user).
/// </summary>
public class GenericLoadingPopup : UIScreen
{
}

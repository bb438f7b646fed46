/// <summary>
/// Asks the player for feedback, from the options menu.
/// </summary>
public class UserFeedbackPopup : UIScreen
{
}

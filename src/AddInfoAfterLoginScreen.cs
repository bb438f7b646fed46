/// <summary>
/// The profile screen reached after a social login, where the player fills in or edits the name
/// others see.
/// </summary>
public class AddInfoAfterLoginScreen : UIScreen
{
}

/// <summary>
/// Invites a player not yet linked with the social wrapper to create an account, so that progress
/// is kept across devices.
/// </summary>
public class CreateAccountScreen : UIScreen
{
}

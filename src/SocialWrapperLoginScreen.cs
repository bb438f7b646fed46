/// <summary>
/// Offers the social logins (Facebook, Google Play, Game Center) to a player not yet linked with
/// the social wrapper.
/// </summary>
public class SocialWrapperLoginScreen : UIScreen
{
}

/// <summary>
/// The account screen of a player linked with the social wrapper: the linked identity and its
/// options. useFacebook says whether Facebook is offered (it isn't on Android TV).
/// </summary>
public class AccountScreen : UIScreen
{
    public static bool useFacebook = true;
}

/// <summary>
/// Puts up the Bento social screens (account, login, create account, profile) and its popups on
/// the current scene's screen stack.
/// </summary>
public static class BentoSocialUI
{
    public static T PushScreen<T>() where T : UIScreen
    {
        return ScreenManager.Instance.PushScreen<T>();
    }

    /// <summary>
    /// Pushes the screen unless it is already the top one.
    /// </summary>
    public static T PushScreenIfNotOnTop<T>() where T : UIScreen
    {
        return ScreenManager.Instance.PushScreenIfNotOnTop<T>();
    }

    /// <summary>
    /// A popup with a title, a message and one button, for the caller to fill.
    /// </summary>
    public static GenericPopupThree PopupOneButtonWithTitle()
    {
        return ScreenManager.Instance.PushScreen<GenericPopupThree>();
    }
}

/// <summary>
/// The screen size options, from the options menu.
/// </summary>
public class ScreenSizePopup : UIScreen
{
}

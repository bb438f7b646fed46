/// <summary>
/// Shows the control layout, from the options menu.
/// </summary>
public class ControlsPopup : UIScreen
{
}

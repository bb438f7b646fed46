/// <summary>
/// Shown when the player dies in a level; its respawn button (RespawnButton) brings the player back
/// and pops it.
/// </summary>
public class YouAreDeadPopup : UIScreen
{
}

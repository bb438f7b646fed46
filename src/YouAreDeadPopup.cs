/// <summary>
/// Shown when the player dies in a level; its respawn button (RespawnButton) brings the player back
/// and pops it, and its quit button leaves the level as the pause menu's does.
/// </summary>
public class YouAreDeadPopup : UIScreen
{
    public void QuitButtonClicked()
    {
        Singleton<EventBus>.Instance.Send<OnQuitLevelClick>(new OnQuitLevelClick());
        PopMe();
    }
}

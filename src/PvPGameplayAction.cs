/// <summary>
/// A PvP action set that holds only None and HandleEndOfPlay.
/// </summary>
public enum PvPGameplayAction 
{
    None,
    HandleEndOfPlay,
}

/// <summary>
/// The codex: the lore entries, listed in a table, that CodexManager fills and jumps to.
/// </summary>
public class CodexPopup : UIScreen
{
}

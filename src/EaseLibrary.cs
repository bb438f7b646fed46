/// <summary>
/// The rules' table of easing functions. No rules data names an easing function yet, so the
/// table holds none.
/// </summary>
public class EaseLibrary
{
}

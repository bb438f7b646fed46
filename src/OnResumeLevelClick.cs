/// <summary>
/// Event arguments carrying only a public Resuming flag.
/// </summary>
public class OnResumeLevelClick : System.EventArgs
{
	public bool Resuming;
}

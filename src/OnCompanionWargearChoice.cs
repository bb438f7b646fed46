/// <summary>
/// Event arguments carrying a CompanionChoiceInfo in a settable property.
/// </summary>
public class OnCompanionWargearChoice : System.EventArgs
{
	public CompanionChoiceInfo CustomCompanionInfo
	{
		get;
		set;
	}
}

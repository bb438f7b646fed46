/// <summary>
/// Defines log categories as flags, each a distinct power of two, so they combine with bitwise OR.
/// </summary>
public class DebugLogFilter
{
	[System.Flags]
	public enum Flags
	{
		Online = 1,
		FrontEnd = 2,
		IAP = 4,
		Localization = 8,
		Ui = 0x10
	}
}

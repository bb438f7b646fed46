/// <summary>
/// Mecanim event parameter kinds with explicit values, from None at 0 to Boolean at 4.
/// </summary>
public enum MecanimEventParamTypes
{
	None = 0,
	Int32 = 1,
	Float = 2,
	String = 3,
	Boolean = 4
};

/// <summary>
/// Two looping styles, loop and pingPong, with loop as the zero default.
/// </summary>
public enum LoopType
{
	loop,
	pingPong,
};

/// <summary>
/// An empty ScreenContext subclass; it adds no members of its own.
/// </summary>
public class PrototypeLevelScreen : ScreenContext 
{
}

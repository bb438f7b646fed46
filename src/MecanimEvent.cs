/// <summary>
/// An event an animator state sends to its object's scripts; EventContext names the one being
/// sent.
/// </summary>
public class MecanimEvent
{
}

/// <summary>
/// Bundles animator identifiers (controller, layer, state hash, tag hash) with a MecanimEvent
/// reference.
/// </summary>
public struct EventContext
{
	public int controllerId;
	public int layer;
	public int stateHash;
	public int tagHash;

	public MecanimEvent current;
}

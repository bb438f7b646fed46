/// <summary>
/// A gifting command identified by an integer Id.
/// </summary>
public interface IGiftingCommand {
	int Id { get; }
}

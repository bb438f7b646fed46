/// <summary>
/// Three emit modes, Default, Upwards and Broadcast, with Default as zero.
/// </summary>
public enum MecanimEventEmitTypes
{
	Default,
	Upwards,
	Broadcast,
};

/// <summary>
/// Stored transaction outcomes, from InProgress at zero to Restored at three.
/// </summary>
public enum StoredTransactionState
{
	InProgress = 0x0,
	Succeeded = 0x1,
	Failed = 0x2,
	Restored = 0x3,
};

/*
 * Store manager states, explicitly numbered from full success to critical error.
 */
namespace TalviNia.Store
{
	public enum IAPManagerState
	{
		SUCCESS = 0,
		SUCCESS_BUT_PURCHASE_IN_PROGRESS = 1,
		SUCCESS_WITH_ERRORS = 2,
		CRITICAL_ERROR = 3
	}
}

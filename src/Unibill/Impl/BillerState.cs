/*
 * Names five biller states: not initialised, initialising, and three initialised outcomes graded
 * by how severe the error was.
 */
namespace Unibill.Impl {
	public enum BillerState {
		NOT_INITIALISED,
		INITIALISING,
		INITIALISED,
		INITIALISED_WITH_ERROR,
		INITIALISED_WITH_CRITICAL_ERROR
	}
}

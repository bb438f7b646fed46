/*
 * Result states from SUCCESS at zero through CRITICAL_ERROR at two.
 */
using UnityEngine;

public enum UnibillState {
	SUCCESS=0,
	SUCCESS_WITH_ERRORS,
	CRITICAL_ERROR,
}

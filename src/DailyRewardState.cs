/*
 * Marks a daily reward as collected, current or future; Collected is zero.
 */
using UnityEngine;

public enum DailyRewardState {
	Collected,
	Current,
	Future,
}

/*
 * Callback delivering a LeaderboardEntry once player data is ready.
 */
using online.common.services;

public delegate void OnPlayerDataReadyCallback(LeaderboardEntry playerEntry);

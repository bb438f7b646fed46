/*
 * Callback receiving a Pair of UserInfo lists once companion selection completes.
 */
using online.common.services;

public delegate void OnCompanionSelectionForLevelComplete(Pair<System.Collections.Generic.List<UserInfo>> results);

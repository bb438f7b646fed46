using UnityEngine;

namespace GameConst
{
	public static class FriendChallenge
	{
		public const int MAX_INVITES = 3;	// the number of invites that can be sent only if we are not part of a Random Fireteam
		/// <summary>
		/// 999.999F is not exactly representable as a float, so compare with a tolerance.
		/// </summary>
		public const float MAX_FLOAT_VALUE = 999.999F;
	}
}

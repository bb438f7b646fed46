/*
 * Playback directions, with Reverse and Forward of opposite sign around Toggle at zero.
 */
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}

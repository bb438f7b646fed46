/*
 * In Awake, moves this object to the local position (x, y, z) when retailType is FreeToPlay.
 * Premium keeps the position set on the object.
 */
using UnityEngine;

public class SetPositionByRetailType : MonoBehaviour
{
	public enum RetailType
	{
		FreeToPlay,
		Premium
	}

	public RetailType retailType = RetailType.Premium;

	public int x;

	public int y;

	public int z;

	private void Awake()
	{
		if (retailType == RetailType.FreeToPlay)
		{
			base.transform.localPosition = new Vector3(x, y, z);
		}
	}
}

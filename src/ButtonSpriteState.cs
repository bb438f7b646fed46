/*
 * Lists the sprite states of a button; DEFAULT is zero and the default value.
 */
using UnityEngine;

public enum ButtonSpriteState
{
	DEFAULT,
	ON,
	DEFAULT_FORCED,
	ON_FORCED,
	TAPPED,
	FLASH_ON,
	FLASH_OFF,
	DISABLED
}

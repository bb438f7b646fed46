/*
 * NGUI sprite whose type getter always returns Filled, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIFilledSprite : UISprite
{
	override public Type type { get { return UIBasicSprite.Type.Filled; } }
}

/*
 * Derives from the sliced sprite, but its type getter returns Tiled instead.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
	override public Type type { get { return UIBasicSprite.Type.Tiled; } }
}

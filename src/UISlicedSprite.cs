using UnityEngine;

/// <summary>
/// NGUI sprite whose type getter always returns Sliced, also in edit mode.
/// </summary>
[ExecuteInEditMode]
public class UISlicedSprite : UISprite
{
	override public Type type { get { return UIBasicSprite.Type.Sliced; } }
}

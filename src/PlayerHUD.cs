using UnityEngine;

/// <summary>
/// The gameplay HUD. It indexes its "Hud"-tagged elements by name at Start and is ready from then
/// on; GetElement gives an element by name (null, logged, when there is none).
/// </summary>
public class PlayerHUD : NGUIHelper
{
    public bool IsReady { get; private set; }

    public override void Start()
    {
        base.Start();
        IsReady = true;
    }

    public new GameObject GetElement(string elementId)
    {
        return base.GetElement(elementId);
    }
}

using UnityEngine;

/// <summary>
/// Colorizes any NGUI component in the same GameObject.
/// </summary>
/// 
[ExecuteInEditMode]
[AddComponentMenu("Zalbenia/NGUI Helper/Colorizer")]
public class Colorizer : MonoBehaviour
{
    public Color color = new Color (1f, 1f, 1f, 1f);
    void Awake () { Colorize(); }
    /// <summary>
    /// Also reapplies the colour whenever it is changed in the Inspector, since the class runs in
    /// edit mode.
    /// </summary>
    void OnValidate () { Colorize(); }

    /// <summary>
    /// Just colorize
    /// </summary>
    void Colorize()
    {
        // Inactive children are skipped and keep their old colour until colourised again.
        UISprite[] lSpr = gameObject.GetComponentsInChildren<UISprite>(false);
        for(int i=lSpr.Length-1;i>-1;i--)
            lSpr[i].color = color;
        UIPanel[] lChildPanels = gameObject.GetComponentsInChildren<UIPanel>(false);
        // Panels are refreshed so the new sprite colours show at once.
        for(int i=lChildPanels.Length-1;i>-1;i--)
            lChildPanels[i].Refresh();
    }
}

using UnityEngine;

/// <summary>
/// Writes a label at a world position in the editor's scene view. There is no scene view here,
/// so nothing is drawn.
/// </summary>
public static class TextGizmo
{
    public static void Draw(Vector3 position, string text)
    {
    }
}

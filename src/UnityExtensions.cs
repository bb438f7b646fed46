using UnityEngine;

/// <summary>
/// Helpers on engine types: a component in an object or its parents, shaders looked up again,
/// a skybox's texture, and mirrored animation curves.
/// </summary>
public static class UnityExtensions
{
    /// <summary>
    /// The T on the object or the nearest of its parents, or null.
    /// </summary>
    public static T GetComponentInParents<T>(this GameObject go) where T : Component
    {
        return NGUITools.FindInParents<T>(go);
    }

    /// <summary>
    /// Gives each material the shader of the same name found now, so that materials loaded from
    /// asset bundles use the running game's shaders.
    /// </summary>
    public static void ResetShaders(this Renderer renderer)
    {
        foreach (Material material in renderer.sharedMaterials)
        {
            if (material != null && material.shader != null)
            {
                Shader shader = Shader.Find(material.shader.name);
                if (shader != null)
                {
                    material.shader = shader;
                }
            }
        }
    }

    public static void SetTexture(this Skybox skybox, Texture texture)
    {
        skybox.material.mainTexture = texture;
    }

    /// <summary>
    /// The curve mirrored in time over 0..length: a key at t moves to length - t.
    /// </summary>
    public static AnimationCurve GetHorizontallyFlippedCurve(this AnimationCurve curve, float length)
    {
        Keyframe[] keys = curve.keys;
        Keyframe[] flipped = new Keyframe[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            Keyframe key = keys[keys.Length - 1 - i];
            flipped[i] = new Keyframe(length - key.time, key.value, -key.outTangent, -key.inTangent);
        }
        return new AnimationCurve(flipped);
    }

    /// <summary>
    /// The curve mirrored in value over 0..height: a value v becomes height - v.
    /// </summary>
    public static AnimationCurve GetVerticallyFlippedCurve(this AnimationCurve curve, float height)
    {
        Keyframe[] keys = curve.keys;
        Keyframe[] flipped = new Keyframe[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            flipped[i] = new Keyframe(keys[i].time, height - keys[i].value, -keys[i].inTangent, -keys[i].outTangent);
        }
        return new AnimationCurve(flipped);
    }
}

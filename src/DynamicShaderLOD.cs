using UnityEngine;

/// <summary>
/// Swaps its renderer's materials to a cheaper shader while the main camera is farther away than
/// lodDistance, and back to the full shader when it comes nearer.
/// </summary>
public class DynamicShaderLOD : MonoBehaviour
{
    public Shader fullShader;
    public Shader reducedShader;
    public float lodDistance;

    public void Update()
    {
        Camera camera = Camera.main;
        Renderer renderer = GetComponent<Renderer>();
        if (camera == null || renderer == null)
        {
            return;
        }

        bool far = (camera.transform.position - transform.position).sqrMagnitude > lodDistance * lodDistance;
        Shader shader = far ? reducedShader : fullShader;
        foreach (Material material in renderer.materials)
        {
            if (material.shader == fullShader || material.shader == reducedShader)
            {
                material.shader = shader;
            }
        }
    }
}

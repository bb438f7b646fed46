using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Combines the pieces of a skinned character into one mesh: the vertices of every piece, moved
/// by its transform, and its triangles, renumbered. The materials the combined renderer takes
/// depend on the merge mode. Nothing is drawn.
/// </summary>
public static class SkinMeshCombineUtility
{
    public enum MergeMode
    {
        /// <summary>One material for the whole mesh (the first piece's).</summary>
        NoSubmeshes,
        /// <summary>One material per piece.</summary>
        SubmeshesPerInstance,
        /// <summary>One material per distinct material.</summary>
        SubmeshPerMaterial,
        /// <summary>The geometry only; the renderer keeps its own materials.</summary>
        Combine,
    }

    public struct MeshInstance
    {
        public Mesh mesh;
        public Material material;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public static Mesh Combine(MeshInstance[] combines, out Material[] materials, MergeMode mode)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();
        List<Material> materialList = new List<Material>();

        foreach (MeshInstance instance in combines)
        {
            if (instance.mesh == null)
            {
                continue;
            }

            if (mode == MergeMode.SubmeshesPerInstance || (mode == MergeMode.SubmeshPerMaterial && !materialList.Contains(instance.material)) || (mode == MergeMode.NoSubmeshes && materialList.Count == 0))
            {
                materialList.Add(instance.material);
            }

            // A piece with several submeshes comes once per submesh; its geometry is taken once.
            if (instance.subMeshIndex != 0)
            {
                continue;
            }

            int offset = vertices.Count;
            Matrix4x4 m = instance.transform;
            foreach (Vector3 v in instance.mesh.vertices)
            {
                vertices.Add(new Vector3(
                    m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03,
                    m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13,
                    m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23));
            }

            Vector2[] meshUV = instance.mesh.uv;
            for (int i = 0; i < instance.mesh.vertexCount; i++)
            {
                uv.Add(meshUV != null && i < meshUV.Length ? meshUV[i] : Vector2.zero);
            }

            if (instance.mesh.triangles != null)
            {
                foreach (int index in instance.mesh.triangles)
                {
                    triangles.Add(index + offset);
                }
            }
        }

        Mesh combined = new Mesh();
        combined.name = "Combined Mesh";
        combined.vertices = vertices.ToArray();
        combined.uv = uv.ToArray();
        combined.triangles = triangles.ToArray();
        combined.RecalculateBounds();

        materials = mode == MergeMode.Combine ? null : materialList.ToArray();
        return combined;
    }
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CombineMeshesAndTextures
{

    public CombineMeshesAndTextures()
    {
    }

/// <summary>
    /// This sets up mesh for quad with attached material with texture
    /// </summary>
    /// <param name="x">start of quad x</param>
    /// <param name="y">start of quad y</param>
    /// <param name="width">width of quad</param>
    /// <param name="height">height of quad</param>
    /// <param name="u0">texture x start</param>
    /// <param name="v0">texture y start</param>
    /// <param name="u1">texture x end</param>
    /// <param name="v1">texture y end</param>
    /// <param name="texture">texturemap to render to the quad</param>
    public static GameObject MakeQuad(float x, float y, float width, float height, float u0 = 0.0f, float v0 = 0.0f, float u1 = 1.0f, float v1 = 1.0f, Texture2D texture = null)
    {
        GameObject quad = new GameObject();
        quad.name = "quad";
        MeshFilter meshFilter = quad.AddComponent<MeshFilter>();
        MeshRenderer renderer = quad.AddComponent<MeshRenderer>();
        if (meshFilter.sharedMesh == null) // Do not generate each time.
        {
            meshFilter.sharedMesh = new Mesh();
        }

        Mesh mesh = meshFilter.sharedMesh;
        mesh.Clear();
        // Texture are addressed from pixel u,v position with 0,0 at bottom and 1,1 at top right (reverse of y location)
        mesh.vertices = new Vector3[]
        {
            new Vector3 (x,         y, 0.0f),
            new Vector3 (x + width, y, 0.0f),
            new Vector3 (x + width, y + height, 0.0f),
            new Vector3 (x,         y + height, 0.0f)
        };
        // UV corners follow vertex order, so (u0,v0) lands on (x,y) and (u1,v1) on the opposite
        // corner.
        mesh.uv = new Vector2[]
        {
            new Vector2 (u0, v0),
            new Vector2 (u1, v0),
            new Vector2 (u1, v1),
            new Vector2 (u0, v1)
        };
        mesh.colors = new Color[]
        {
            new Color(1.0f, 1.0f, 1.0f, 1.0f),
            new Color(1.0f, 1.0f, 1.0f, 1.0f),
            new Color(1.0f, 1.0f, 1.0f, 1.0f),
            new Color(1.0f, 1.0f, 1.0f, 1.0f)
        };
        // The triangles (0,1,3) and (3,1,2) split the quad along one diagonal. Their winding faces
        // a camera on the +z side looking toward -z, as the atlas camera does.
        int[] tri = new int[6];
        tri[0] = 0;
        tri[1] = 1;
        tri[2] = 3;
        tri[3] = 3;
        tri[4] = 1;
        tri[5] = 2;

        mesh.triangles = tri;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        renderer.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        renderer.sharedMaterial.shader = Shader.Find("Unlit/Texture");
        if (texture != null)
        {
            renderer.sharedMaterial.mainTexture = texture;
        }

        return quad;
    }

    public static Rect[] PackTexturesRenderTexture(Texture2D[] textures, Rules.EquipmentAtlasLayout[] textureLayouts, int padding, int maximumAtlasSize, out RenderTexture rt)
    {
        // The quads and camera use a dedicated layer so only they are drawn. If the layer is not
        // defined, both the rects and rt come back null.
        int layerMask = LayerMask.NameToLayer("TextureAtlas");
        if(layerMask < 0)
        {
            rt = null;
            return null;
        }

        int rtWidth = maximumAtlasSize;
        int rtHeight = maximumAtlasSize;
        // Rects are taken from the layouts, not measured from the textures. textures[i] is drawn
        // into rects[i], so textureLayouts needs at least as many entries as textures.
        Rect[] rects = new Rect[textureLayouts.Length];
        
        for(int i = 0; i < textureLayouts.Length; i++)
        {
            rects[i] = new Rect(textureLayouts[i].texturePosition[0], textureLayouts[i].texturePosition[1], textureLayouts[i].textureSize[0], textureLayouts[i].textureSize[1]);
        }
 
        GameObject root = new GameObject();
        root.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
        root.name = "Atlas Mesh";
        root.layer = layerMask;
        
        for(int i = 0; i < textures.Length; i++)
        {
            Rect coords = rects[i];
            GameObject quad = CombineMeshesAndTextures.MakeQuad(coords.x, coords.y, coords.width, coords.height, 0, 0, 1.0f, 1.0f, textures[i]);
            quad.transform.parent = root.transform;
            quad.layer = layerMask;
        }

        GameObject cam = new GameObject("Atlas Camera");
        // The camera sits at z=1, and the 180 degree Y rotation turns it to look toward -z. With
        // orthographicSize 0.5 it frames exactly the unit square from (0,0) to (1,1), so layout
        // positions and sizes are fractions of the atlas. Seen from this side, x runs right to
        // left, which is why GenerateTextureAtlas mirrors u on this path.
        cam.transform.position = new Vector3(0.5f, 0.5f, 1.0f);
        cam.transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

        cam.AddComponent<Camera>();
        Camera cameraComponent = cam.GetComponent<Camera>();
        cameraComponent.backgroundColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        cameraComponent.depth = -1.0f;
        cameraComponent.cullingMask = (1 << layerMask);
        cameraComponent.orthographic = true;
        cameraComponent.orthographicSize = 0.5f;
        cameraComponent.nearClipPlane = 0.01f;
        cameraComponent.farClipPlane = 100.0f;
        // Disabled so it draws only on the explicit Render call below, not every frame.
        cameraComponent.enabled = false;
        cameraComponent.clearFlags = CameraClearFlags.Depth;

        int maximumRenderSize = maximumAtlasSize;
        rt = new RenderTexture(maximumRenderSize, maximumRenderSize, 0);
        rt.isPowerOfTwo = true;
        cameraComponent.targetTexture = rt;
        cameraComponent.Render();

        // Detach rt so later renders cannot overwrite the atlas; the caller keeps rt.
        cameraComponent.targetTexture = null;
        RenderTexture.active = null;

        // Free objects used for camera render
        root.SetActive(false);
        // Destroy takes effect at end of frame, so the root is deactivated first to keep its quads
        // out of any render before then.
        Object.Destroy(root);
        Object.Destroy(cam);

        return rects;
    }

    /// <summary>
    /// This takes multiple textures from skinned mesh renderers and packs the into a single atlas.
    /// </summary>
    // If unityTexturePacking is false, then we locally create temporary sprites used as a texture atlas
    public static Texture GenerateTextureAtlas(SkinnedMeshRenderer combinedRenderer, Component[] allsmr, Rules.EquipmentAtlasLayout[] textureLayouts, int maximumAtlasSize, bool unityTexturePacking = false)
    {
        // With no pieces there is no atlas and the UVs are left as they are.
        int originalTextureCount = allsmr.Length;
        // This happens for some items, this code path should technically be switched off before we get here so this code will hopefully not need to regularly execute.
        if (originalTextureCount == 0)
        {
            return null;
        }

        Texture2D[] textures = new Texture2D[originalTextureCount];
        for(int i = 0; i < originalTextureCount; i ++)
        {
            // Index i means the same piece in allsmr, textures, textureLayouts and the packing
            // results. Renderer.material returns that renderer's own material instance.
            textures[i] = (allsmr[i].GetComponent<Renderer>().material).mainTexture as Texture2D;
        }

        RenderTexture rt = null;
        Texture2D texture = null;

        Rect[] packingResults = null;
        //Pack our textures without padding and in a size
        // of maximumAtlasSize by maximumAtlasSize
        int padding = 0;
        if (unityTexturePacking)
        {
            bool makeNoLongerReadable = false;
            texture = new Texture2D(maximumAtlasSize, maximumAtlasSize);
            packingResults = texture.PackTextures(textures, padding, maximumAtlasSize, makeNoLongerReadable);
        }
        else
        {
            packingResults = PackTexturesRenderTexture(textures, textureLayouts, padding, maximumAtlasSize, out rt);
        }

        if (packingResults == null)
        {
            return null;
        }

        //Create a new material to assign the new atlas to 
        var currentMaterial = combinedRenderer.material;
        Shader shader = null;
        if(currentMaterial != null)
        {
            shader = currentMaterial.shader;
        }
        else
        {
            shader = Shader.Find("Mobile/Diffuse");
        }
        Material material = new Material(shader);
        //Set up our material.
        //We Assign our atlas texture to the new material.
        if (unityTexturePacking)
        {
            //Assign our new atlas as our main texture
            material.mainTexture = texture;
        }
        else
        {
            //Assign our new atlas as our main texture
            material.mainTexture = rt;
        }

        // Assign to our mesh our new texture atlas

        if (combinedRenderer.materials.Length > 0)
        {
            // Existing materials keep their shaders and only receive the atlas. The new material
            // is assigned only when the renderer has none.
            foreach (Material mat in combinedRenderer.materials)
            {
                mat.mainTexture = material.mainTexture;
            }
        }
        else
        {
            combinedRenderer.material = material;
        }

        //Now we change our UV coordinate to map to the
        //new packing
        Vector2[] combinedUVs = combinedRenderer.sharedMesh.uv;
        Vector2[] packedUVs = new Vector2[combinedUVs.Length];
        // This assumes the combined mesh stores each piece's vertices back to back in allsmr
        // order, so a running offset locates each piece's block.
        int vertexBufferOffset = 0;

        //For each packing result (and original texture)
        //we remap our uvs to its new location in the atlased texture
        for (int i = 0; i < originalTextureCount; i++)
        {
            SkinnedMeshRenderer smr = (SkinnedMeshRenderer)allsmr[i];
            if (smr == null || !smr.enabled || smr.sharedMesh == null)
                continue;
            int vertexCount = smr.sharedMesh.vertexCount;

            for (int j = 0; j < vertexCount; j++)
            {
                int index = j + vertexBufferOffset;

                // Scales a 0..1 uv into the piece's rect. For rect (0.5, 0, 0.5, 0.5) and uv (0.2,
                // 0.4): x = 0.2*0.5+0.5 = 0.6 and y = 0.4*0.5+0 = 0.2.
                float x = (combinedUVs[index].x) * packingResults[i].width + packingResults[i].x;
                float y = (combinedUVs[index].y) * packingResults[i].height + packingResults[i].y;

                if (!unityTexturePacking)
                {
                    // Undoes the atlas camera's mirrored x. In the example above, 0.6 becomes 0.4.
                    x = 1.0f - x;
                }

                packedUVs[index] = new Vector2(x, y);
            }

            vertexBufferOffset += vertexCount;
        }

        //assign to our mesh the new texture uvs
        combinedRenderer.sharedMesh.uv = packedUVs;
        //and we are done.

        return material.mainTexture;
    }
    /// <summary>
    /// Remaps the texture coordinates to new packed texture
    /// </summary>
    public static void RemapPackedUVs (Rect texUVs, SkinnedMeshRenderer mesh)
    {
        //PackTexture returns the following coordinates
        // Left, Right, Bottom, Top
        // So we retrieve our original uvs

        Vector2[] uvs = mesh.sharedMesh.uv;
        Vector2[] texCoords = new Vector2[uvs.Length];

        for (int i = 0; i < uvs.Length; i++)
        {            
            // For rect (0.25, 0.5, 0.5, 0.5), uv (1, 0) maps to (0.75, 0.5).
            texCoords[i] = new Vector2(uvs[i].x * texUVs.width + texUVs.x, uvs[i].y * texUVs.height + texUVs.y);

            //and assign them to our mesh.
            mesh.sharedMesh.uv = texCoords;
        }
    }
    
    /// <summary>
    /// Depth-first, checking the parent before its children. The first name match wins, and null
    /// means no match in the subtree.
    /// </summary>
    public static Transform SearchHierarchyForBone(Transform current, string name)
    {
        if (UnityObjectNameCache.GetName(current).Equals(name))
            return current;

        for (int i = 0; i < current.GetChildCount(); ++i)
        {
            Transform found = SearchHierarchyForBone(current.GetChild(i), name);

            if (found != null)
                return found;
        }

        return null;
    }

    public static void DoCombineSkinnedMeshes(Component[] allsmr, Transform myTransform, Transform skeletonTransform, GameObject target, SkinMeshCombineUtility.MergeMode mode = SkinMeshCombineUtility.MergeMode.SubmeshPerMaterial)
    {
        bool castShadows = true;
        bool receiveShadows = false;

        // Shadows are received only off iOS and Android. Casting is always on.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            receiveShadows = true;
        }

        Dictionary<string, int> boneHash = new Dictionary<string, int>();

        // collect number of bones and verts for all meshes
        int bonecount = 0;
        int vertcount = 0;
        string sourceBonesName = string.Empty; //debugging
        HashSet<string> boneNames = new HashSet<string>();

        foreach (SkinnedMeshRenderer smr in allsmr)
        {
            if (smr == null || !smr.enabled || smr.sharedMesh == null)
                continue;

            vertcount += smr.sharedMesh.vertexCount;

            foreach (Transform bone in smr.bones)
                boneNames.Add(UnityObjectNameCache.GetName(bone));

            // The combined bone array is sized from the count of distinct bone names across all
            // pieces. sourceBonesName records the first piece for the error logged below.
            if (bonecount == 0)
            {
                bonecount = smr.bones.Length;
                sourceBonesName = UnityObjectNameCache.GetName(smr);
            }
        }
        bonecount = boneNames.Count;

        Transform[] totalBones = new Transform[bonecount];
        Matrix4x4[] bindposes = new Matrix4x4[bonecount];
        BoneWeight[] boneWeights = new BoneWeight[vertcount];

        int boneoffset = 0;
        int oldBw = 0;

        Transform[] meshBones = new Transform[totalBones.Length];
        // set up bone arrays and build hashtable with indexes
        ArrayList combineInstances = new ArrayList();

        for (int i = 0; i < allsmr.Length; i++)
        {
            SkinnedMeshRenderer smr = (SkinnedMeshRenderer)allsmr[i];

            SkinMeshCombineUtility.MeshInstance instance = new SkinMeshCombineUtility.MeshInstance();
            instance.mesh = smr.sharedMesh;
            instance.material = allsmr[i].GetComponent<Renderer>().material;

            // A disabled renderer, or one without a mesh, contributes no geometry, bones or
            // weights.
            if (smr != null && smr.enabled && instance.mesh != null)
            {
                instance.transform = myTransform.worldToLocalMatrix * smr.transform.localToWorldMatrix;

                Transform[] bones = smr.bones;

                for (int b = 0; b < smr.sharedMesh.subMeshCount; b++)
                {
                    instance.subMeshIndex = b;
                    combineInstances.Add(instance);
                }


                for (int ii = 0; ii < smr.bones.Length; ii++)
                {
                    //do hash check
                    bool foundMatch = false;
                    // Bones are matched by name, so a bone shared by several pieces takes one
                    // slot. For the same reason boneHash.Add never sees a name twice.
                    for (int iii = 0; iii < totalBones.Length; iii++)
                    {
                        if (meshBones[iii] != null)
                        {
                            if ((UnityObjectNameCache.GetName(bones[ii])).Equals(UnityObjectNameCache.GetName(meshBones[iii])))
                            {
                                foundMatch = true;
                                break;
                            }
                        }
                    }

                    if (!foundMatch)
                    {
                        //Find next empty slot in meshBones which does not match our current bone
                        for (int iii = 0; iii < totalBones.Length; iii++)
                        {
                            if (meshBones[iii] == null)
                            {
                                meshBones[iii] = bones[ii];
                                break;
                            }
                        }

                        if (boneoffset >= totalBones.Length)
                            RHIDebug.LogError("DoCombineSkinnedMeshes: " + UnityObjectNameCache.GetName(smr) + " (" + boneoffset + ") out of bounds : totalBones[] length " + totalBones.Length + " - Length set by: " + sourceBonesName);

                        if (ii >= smr.bones.Length)
                            RHIDebug.LogError("DoCombineSkinnedMeshes: " + UnityObjectNameCache.GetName(smr) + " bones[] length " + smr.bones.Length);

                        // The bone the renderer follows is the same-named one under
                        // skeletonTransform. The bind pose is taken from the piece's own bone,
                        // relative to myTransform.
                        totalBones[boneoffset] = SearchHierarchyForBone(skeletonTransform, UnityObjectNameCache.GetName(bones[ii]));
                        boneHash.Add(UnityObjectNameCache.GetName(bones[ii]), boneoffset);
                        
                        bindposes[boneoffset] = bones[ii].worldToLocalMatrix * myTransform.localToWorldMatrix;
                        boneoffset++;
                    }
                }

                // Weights are appended in allsmr order with their bone indexes converted to
                // combined indexes.
                BoneWeight[] pieceWeights = smr.sharedMesh.boneWeights;
                for (int w = 0; w < pieceWeights.Length; w++)
                    boneWeights[oldBw + w] = recalculateIndexes(pieceWeights[w], boneHash, bones);
                oldBw += pieceWeights.Length;
            }
        }

        SkinMeshCombineUtility.MeshInstance[] combineArr = (SkinMeshCombineUtility.MeshInstance[])combineInstances.ToArray(typeof(SkinMeshCombineUtility.MeshInstance));

        if (target.GetComponent(typeof(SkinnedMeshRenderer)) == null)
            target.AddComponent(typeof(SkinnedMeshRenderer));

        SkinnedMeshRenderer targetRenderer = (SkinnedMeshRenderer)target.GetComponent(typeof(SkinnedMeshRenderer));
        Material[] combinedMaterials = null;
        targetRenderer.sharedMesh = SkinMeshCombineUtility.Combine(combineArr, out combinedMaterials, mode);

        // In Combine mode the target renderer keeps the materials it already has.
        if(mode != SkinMeshCombineUtility.MergeMode.Combine)
        {
            targetRenderer.sharedMaterials = combinedMaterials;
        }

        targetRenderer.castShadows = castShadows;
        targetRenderer.receiveShadows = receiveShadows;

        // Bind poses, weights and bones are set after Combine replaces sharedMesh, because they
        // apply to the new mesh.
        targetRenderer.sharedMesh.bindposes = bindposes;
        targetRenderer.sharedMesh.boneWeights = boneWeights;

        targetRenderer.bones = totalBones;

        targetRenderer.sharedMesh.RecalculateNormals();
        targetRenderer.sharedMesh.RecalculateBounds();

        targetRenderer.enabled = true;
    }

    /// <summary>
    /// Converts a weight's per-piece bone indexes to combined indexes by bone name. A name missing
    /// from boneHash throws KeyNotFoundException.
    /// </summary>
    private static BoneWeight recalculateIndexes(BoneWeight bw, Dictionary<string, int> boneHash, Transform[] meshBones)
    {
        BoneWeight combinedWeight = bw;

        combinedWeight.boneIndex0 = boneHash[(UnityObjectNameCache.GetName(meshBones[bw.boneIndex0]))];
        combinedWeight.boneIndex1 = boneHash[(UnityObjectNameCache.GetName(meshBones[bw.boneIndex1]))];
        combinedWeight.boneIndex2 = boneHash[(UnityObjectNameCache.GetName(meshBones[bw.boneIndex2]))];
        combinedWeight.boneIndex3 = boneHash[(UnityObjectNameCache.GetName(meshBones[bw.boneIndex3]))];

        return combinedWeight;
    }
        /**
         * Calculates the tangents if they are not provided.
         */
    private static void CalculateTangents(Mesh mesh)
    {
        int[] triangles = mesh.triangles;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        Vector3[] normals = mesh.normals;

        long triangleCount = triangles.Length;
        long vertexCount = vertices.Length;

        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];

        Vector4[] tangents = new Vector4[vertexCount];

        for (long a = 0; a < triangleCount; a += 3)
        {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];

            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];

            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            float div = s1 * t2 - s2 * t1;
            // A triangle whose UVs have zero area contributes zero instead of dividing by zero.
            float r = div == 0.0f ? 0.0f : 1.0f / div;

            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;

            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
        }


        for (long a = 0; a < vertexCount; ++a)
        {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];

            Vector3.OrthoNormalize(ref n, ref t);
            tangents[a].x = t.x;
            tangents[a].y = t.y;
            tangents[a].z = t.z;

            // If the normal-cross-tangent points against the summed v direction, the UVs are
            // mirrored there and w is -1.
            tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
        }

        mesh.tangents = tangents;
    }

}

/*
 * Builds a character's visual model under a child container and, during scene transitions, adds
 * its equipment models to it. On reuse it rebuilds the base model from the object definition's
 * prebuilt asset. An equipment-load event arms the build, and the next OnLoadSceneAssets call
 * either attaches each equipment model as its own child or merges their skinned meshes and
 * textures into the body renderer. m_setupComplete then blocks further builds until the next
 * reuse. The body renderer found for merging is kept in m_skinnedMeshRenderer and is shared by the
 * elite shader swap, the shader restore on reuse and the repair of a lost atlas texture.
 */
using UnityEngine;
using Rules;
using TalviNia;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterManager : EntityComponent, TransitionListener
{
    /// <summary>
    /// Name given to the child object that holds all model instances; CreateModelChild assigns it.
    /// </summary>
    public static string ModelComponentName = "Model";
    private GameObject m_model;
    /// <summary>
    /// Maps a bone name to the object found for it. Only FindBoneGameObject adds entries, and this
    /// class never clears them.
    /// </summary>
    public Dictionary<string, GameObject> m_boneCache = new Dictionary<string, GameObject>();
    private Collider m_collider;
    /// <summary>
    /// Chooses how OnLoadSceneAssets assembles equipment. COMPOSITE_NONE attaches separate child
    /// models; the other modes merge meshes, with the submesh layout picked in BuildCombinedModel.
    /// </summary>
    private Rules.CombineMeshMode m_combineMeshMode;
    /// <summary>
    /// Set once equipment has been built, or on reuse in BY_SOURCE_MATERIALS mode. While it is
    /// true, reuse skips the base rebuild and equipment-load events are ignored.
    /// </summary>
    private bool m_setupComplete;
    /// <summary>
    /// Set by an equipment-load event and cleared on reuse. OnLoadSceneAssets builds equipment only
    /// while this is true and setup is not complete.
    /// </summary>
    private bool m_readyToCombineModel;

    /// <summary>
    /// Static, so it counts successful merges across all character instances.
    /// </summary>
    private static int m_doCombineModelCount = 0;

    /// <summary>
    /// Body renderer that equipment is merged into. BuildCombinedModel or SetEliteRarity sets it,
    /// and the atlas repair and the shader restore on reuse read it.
    /// </summary>
    private SkinnedMeshRenderer m_skinnedMeshRenderer;
    /// <summary>
    /// Shader saved by SetEliteRarity before it switches to the elite shader, so that reuse can put
    /// it back.
    /// </summary>
    private Shader originalShader;

    public ComponentAccessor accessor;

    public GameObject Model
    {
        get { return m_model; }
    }

    public override void Awake()
    {
        base.Awake();
        // Registers this component with the shared accessor so the wargear manager can be reached
        // through it later; OnDestroy undoes both steps.
        this.accessor = ComponentAccessor.OnAwake(this);
        this.accessor.characterManager = this;
    }

    void OnDestroy()
    {
        this.accessor.characterManager = null;
        ComponentAccessor.OnDestroy(this);
    }

    public CombineMeshMode CombineMesh
    {
        get { return m_combineMeshMode; }
        set { m_combineMeshMode = value; }
    }
    public bool SetupComplete
    {
        get { return m_setupComplete; }
    }
    /// <summary>
    /// Subscribes to equipment loading and registers for scene transitions. The transition
    /// callbacks are where equipment actually gets built.
    /// </summary>
    protected override void entityEvent_OnInitialize(Hashtable data)
    {
        base.entityEvent_OnInitialize(data);

        m_entityController.OnEquipmentLoad += entityEvent_OnEquipmentLoad;

        TransitionManager.Instance.Register(this);
    }

    protected override void entityEvent_OnRecycle(Hashtable data)
    {
    }

    /// <summary>
    /// Looks up the collider on this object once and keeps it; GetCenterPoint falls back to the
    /// plain position when there is none.
    /// </summary>
    private void AttachCollider()
    {
        if (m_collider == null)
        {
            m_collider = this.GetComponent<Collider>();
        }
    }

    public void SetRenderObjectLayer(int layer)
    {
        // Only the first object found by the depth-first search changes layer; any other renderers
        // keep theirs.
        GameObject renderObject = FindChildWithComponent<SkinnedMeshRenderer>(transform);
        if (renderObject != null)
        {
            renderObject.layer = layer;
        }
    }

    /// <summary>
    /// Coroutine that moves the first skinned-mesh object to newLayer, waits the given number of
    /// seconds, then sets it to oldLayer.
    /// </summary>
    public IEnumerator SetAndRevertObjectLayer(int oldLayer, int newLayer, float time)
    {
        GameObject skinnedMeshRendererComponent = FindChildWithComponent<SkinnedMeshRenderer>(transform);
        if (skinnedMeshRendererComponent != null)
        {
            skinnedMeshRendererComponent.layer = newLayer;
            yield return new WaitForSeconds(time);
            // A Unity object destroyed during the wait compares equal to null, so this check
            // guards the revert.
            if (skinnedMeshRendererComponent != null)
            {
                skinnedMeshRendererComponent.layer = oldLayer;
            }
        }
    }

    protected override void entityEvent_OnReuse(Hashtable data)
    {
        // Reuse starts a new cycle, so equipment must load again before OnLoadSceneAssets builds
        // anything.
        m_readyToCombineModel = false;

        // Restores the shader that an earlier SetEliteRarity call replaced on the body material.
        if (originalShader != null)
            m_skinnedMeshRenderer.material.shader = originalShader;

        if (!m_setupComplete)
        {
            BuildBaseCharacterModel();
            // In this mode setup is marked complete right after the base model is built. As a
            // result, neither the equipment-load event nor OnLoadSceneAssets builds wargear
            // afterwards.
            if (CombineMesh == CombineMeshMode.BY_SOURCE_MATERIALS)
            {
                m_setupComplete = true;
            }
        }
    }

    /// <summary>
    /// Replaces any earlier container with a fresh empty child that matches this object's pose, so
    /// model instances start out aligned with the character.
    /// </summary>
    public void CreateModelChild()
    {

        if (m_model != null)
        {
            // Unity defers Destroy to the end of the frame, so the old container briefly exists
            // beside the new one.
            Destroy(m_model);
        }

        m_model = new GameObject();
        m_model.transform.position = this.transform.position;
        m_model.transform.rotation = this.transform.rotation;

        m_model.transform.parent = this.transform;
        m_model.name = ModelComponentName;
    }

    public void BuildBaseCharacterModel()
    {
        CreateModelChild();
        LoadPrebuiltModel();
        // Passing true includes inactive children, so every object in the hierarchy, including the
        // newly loaded model, takes this object's layer.
        int layer = gameObject.layer;
        foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
        AttachCollider();
    }

    /// <summary>
    /// Only arms the build; the actual work waits for OnLoadSceneAssets.
    /// </summary>
    void entityEvent_OnEquipmentLoad(Hashtable data)
    {
       if (!m_setupComplete)
       {
            m_readyToCombineModel = true;
        }
    }

    //loads regular prebuilt model
    public void LoadPrebuiltModel()
    {

        // An empty model name leaves the container empty without any error.
        string model = m_objectDefinition.model;
       
        if (string.IsNullOrEmpty(model))
        {
            return;
        }

        // A missing asset also leaves the container empty without an error.
        UnityEngine.Object asset = AssetManager.Instance.GetAsset(model, "Models/");
        if (asset != null)
        {
            GameObject go = Instantiate(asset) as GameObject;

            go.transform.position = this.transform.position;
            go.transform.rotation = this.transform.rotation;

            // The transform.parent setter keeps the world pose, so the position and rotation set
            // above stay as they are.
            go.transform.parent = m_model.transform;

            // Only the first renderer found in the instance has its shaders reset.
            Renderer skinnedMesh = go.GetComponentInChildren<Renderer>();
            if (skinnedMesh != null)
            {
                skinnedMesh.ResetShaders();
            }
        }
    }

    /// <summary>
    /// Used in COMPOSITE_NONE mode. Each equipment model whose conditions pass is instantiated as
    /// its own child of the container, with no merging. This needs CreateModelChild to have run,
    /// and each equipment name must resolve to a Wargear.
    /// </summary>
    public void LoadCompositeModel()
    {
        WargearManager wargearManager = accessor.wargearManager;

        string[] equipmentList = wargearManager.EquipmentModule.GetEquipmentList();

        foreach (string equipmentName in equipmentList)
        {
            Wargear wargear = RulesManager.Instance().GetByName<Wargear>(equipmentName, true);
            foreach (ModelData modelData in wargear.modelDataList)
            {
                // Conditions are evaluated with this character passed as both objects; entries
                // that fail are skipped.
                if (!modelData.conditions.Evaluate("modelData", this.gameObject, this.gameObject))
                {
                    continue;
                }

                UnityEngine.Object asset = AssetManager.Instance.GetAsset(modelData.model, "Models/Wargear/");

                if (asset == null)
                {
                    continue;
                }

                GameObject go = Instantiate(asset) as GameObject;

                go.transform.parent = m_model.transform;
                go.transform.rotation = m_model.transform.rotation;
                // Placed at the container's origin, whereas LoadPrebuiltModel copies this object's
                // world position.
                go.transform.localPosition = Vector3.zero;

                if (String.IsNullOrEmpty(modelData.texture))
                {
                    continue;
                }

                UnityEngine.Texture texture = AssetManager.Instance.GetAsset(modelData.texture, "Textures/Wargear/") as UnityEngine.Texture;
                Renderer mesh = go.GetComponentInChildren<Renderer>();

                // The texture replaces the main texture of every material on the first renderer
                // found; other renderers in the instance keep theirs.
                foreach (Material mat in mesh.materials)
                {
                    mat.mainTexture = texture;
                }

                mesh.ResetShaders();
            }
        }
    }

    //find child with specific component
    GameObject FindChildWithComponent<T>(Transform ThisGObj) where T : UnityEngine.Component
    {
        // Searches depth-first, checking the parent before its children, and returns the first
        // object in hierarchy order that has a T, or null.
        if (ThisGObj.GetComponent<T>() != null)
        {
            return ThisGObj.gameObject;
        }
        foreach (Transform t in ThisGObj)
        {
            GameObject go = FindChildWithComponent<T>(t);
            if (go != null)
            {
                return go;
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same depth-first order but returns the component itself. Starting from this
    /// transform can therefore return a component on the character root.
    /// </summary>
    T FindChildComponent<T>(Transform ThisGObj) where T : UnityEngine.Component
    {
        T component = ThisGObj.GetComponent<T>();
        if (component != null)
        {
            return component;
        }

        foreach (Transform t in ThisGObj)
        {
            T go = FindChildComponent<T>(t);
            if (go != null)
            {
                return go;
            }
        }

        return null;
    }
    /// <summary>
    /// Returns the shared lighting rig and creates it from the asset on first use; the fixed
    /// instance name lets GameObject.Find locate it later. Each call also enables the rig's
    /// ShaderManager and repeats its lighting-initialisation callback.
    /// </summary>
    public static GameObject GetOrCreateWargearLightingRig()
    {
        GameObject lightingRig = GameObject.Find("wargear_LightingRig01_instance");
        if (lightingRig == null)
        {
            UnityEngine.Object asset = AssetManager.Instance.GetAsset("wargear_LightingRig01", "LightingRigs/"); 
            lightingRig = Instantiate(asset) as GameObject;
            lightingRig.name = "wargear_LightingRig01_instance";
        }

        ShaderManager shaderMan = lightingRig.GetComponent<ShaderManager>();
        if (!shaderMan.enabled)
        {
            shaderMan.enabled = true;
        }
        shaderMan.OnLightingInitializationComplete();

        return lightingRig;
    }

    /// <summary>
    /// Merges every equipment model's skinned mesh into the body renderer and packs their textures
    /// into one atlas sized from the object definition. Returns without changes if there is no
    /// wargear manager or body renderer, or if the renderer has no parent.
    /// </summary>
    public void BuildCombinedModel()
    {
        WargearManager wargearManager = accessor.wargearManager;

        if (wargearManager == null)
        {
            return;
        }

        // The first skinned renderer under this object is taken as the body, and its parent
        // becomes the container for the merged result.
        m_skinnedMeshRenderer = FindChildComponent<SkinnedMeshRenderer>(transform);
        Transform modelContainer = m_skinnedMeshRenderer != null ? m_skinnedMeshRenderer.transform.parent : null;

        if (m_skinnedMeshRenderer == null)
        {
            return;
        }

        if (modelContainer == null)
        {
            return;
        }

        List<SkinnedMeshRenderer> CombineList = new List<SkinnedMeshRenderer>();
        List<GameObject> ToCleanup = new List<GameObject>();
        List<EquipmentAtlasLayout> textureLayouts = new List<EquipmentAtlasLayout>();

        string[] equipmentList = wargearManager.EquipmentModule.GetEquipmentList();
        
        foreach (string equipmentName in equipmentList)
        {
            Wargear wargear = RulesManager.Instance().GetByName<Wargear>(equipmentName, true);
            if (wargear != null)
            {
                foreach (ModelData modelData in wargear.modelDataList)
                {
                    if (!modelData.conditions.Evaluate("modelData", this.gameObject, this.gameObject))
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(modelData.model))
                    {
                        continue;
                    }

                    UnityEngine.Object asset = AssetManager.Instance.GetAsset(modelData.model, "Models/Wargear/");

                    if (asset == null)
                    {
                        continue;
                    }
                    // Each merged model must add exactly one layout, matched on the first slot of
                    // its wargear. Counting first lets that entry be removed again if the model
                    // turns out to have no skinned mesh.
                    int layoutsBefore = textureLayouts.Count;
                    for (int i = 0; i < m_objectDefinition.EquipmentAtlasLayouts.Count; i++)
                    {
                        // Because of the break, at most one layout is added per model. If no
                        // layout matches the slot, the two lists differ in length and the merge is
                        // abandoned further down.
                        if (m_objectDefinition.EquipmentAtlasLayouts[i].equipmentSlot.Equals(wargear.slots[0].slot))
                        {
                            textureLayouts.Add(m_objectDefinition.EquipmentAtlasLayouts[i]);
                            break;
                        }
                    }

                    GameObject go = Instantiate(asset) as GameObject;

                    SkinnedMeshRenderer smr = go.GetComponentInChildren<SkinnedMeshRenderer>();

                    // A model with no SkinnedMeshRenderer is not merged; its layout is dropped and
                    // its instance destroyed.
                    if (smr != null)
                    {
                        CombineList.Add(smr);
                        ToCleanup.Add(go);
                    }
                    else
                    {
                        if (textureLayouts.Count > layoutsBefore)
                        {
                            textureLayouts.RemoveAt(layoutsBefore);
                        }
                        Destroy(go);
                        continue;
                    }

                    // Without a texture name, the instance keeps the textures it came with.
                    if (String.IsNullOrEmpty(modelData.texture))
                    {
                        continue;
                    }

                    UnityEngine.Texture texture = AssetManager.Instance.GetAsset(modelData.texture, "Textures/Wargear/") as UnityEngine.Texture;

                    if (texture != null)
                    {
                        Renderer mesh = go.GetComponentInChildren<Renderer>();

                        if (mesh != null)
                        {
                            foreach (Material mat in mesh.materials)
                            {
                                mat.mainTexture = texture;
                            }
                        }
                    }
                }
            }
        }

        // The finally block destroys the instances in ToCleanup even when the merge throws or
        // returns early.
        try
        {
            // Each merged renderer pairs with the layout at the same index, so a mismatch aborts
            // before anything merges. For example, three models with only two matching slot
            // layouts give 3 against 2, and the body stays unchanged.
            if (CombineList.Count != textureLayouts.Count)
            {
                GARLETORDebug.LogError("There is likely a problem as the number of textureLayouts doesn't match the number of equiptment textures");
                return;
            }

            if (m_skinnedMeshRenderer != null && CombineList.Count > 0)
            {
                //combine skinned meshes
                SkinMeshCombineUtility.MergeMode meshMergeMode = SkinMeshCombineUtility.MergeMode.NoSubmeshes;
                // BY_SOURCE_MATERIALS keeps submeshes per instance, BY_UNIQUE_SOURCE_MATERIALS
                // keeps one submesh per material, and any other mode merges without submeshes.
                if (CombineMesh == CombineMeshMode.BY_SOURCE_MATERIALS)
                {
                    meshMergeMode = SkinMeshCombineUtility.MergeMode.SubmeshesPerInstance;
                }
                else if (CombineMesh == CombineMeshMode.BY_UNIQUE_SOURCE_MATERIALS)
                {
                    meshMergeMode = SkinMeshCombineUtility.MergeMode.SubmeshPerMaterial;
                }
                CombineMeshesAndTextures.DoCombineSkinnedMeshes(CombineList.ToArray(), this.transform, modelContainer, m_skinnedMeshRenderer.gameObject, meshMergeMode);

                SkinnedMeshRenderer smr = m_skinnedMeshRenderer;

                int equipmentTextureAtlasSize = m_objectDefinition.equipmentTextureAtlasSize;

                // The atlas size is divided using integer division: 2048 with factor 2 gives 1024,
                // and 1000 with factor 3 gives 333.
                if (DeviceQualityManager.Exists)
                {
                    int factor = DeviceQualityManager.Instance.CharacterAtlasScaleFactor();

                    equipmentTextureAtlasSize = equipmentTextureAtlasSize / factor;
                }

                Texture newTexture = CombineMeshesAndTextures.GenerateTextureAtlas(smr, CombineList.ToArray(), textureLayouts.ToArray(), equipmentTextureAtlasSize, false);

                foreach (GameObject goTemp in ToCleanup)
                {
                    Destroy(goTemp);
                }

                // Wargear models and textures are unloaded by path only after a merge has run.
                AssetManager.Instance.UnloadByPath("Models/Wargear/");
                AssetManager.Instance.UnloadByPath("Textures/Wargear/");

                m_doCombineModelCount++;

                LevelManager.RegisterSpawnedObject(m_skinnedMeshRenderer.gameObject);
            }
        }
        catch (Exception e)
        {
            GARLETORDebug.LogError("BuildCombinedModels failed due to: " + e);
        }
        finally
        {
            foreach (GameObject goTemp in ToCleanup)
            {
                if (goTemp != null)
                {
                    Destroy(goTemp);
                }
            }
        }
    }

    /// <summary>
    /// Raises the position along the character's up axis by half the collider's height, or by half
    /// the radius for a sphere. For example, a capsule of height 2 yields a point one unit above
    /// the pivot. With no cached collider, the position is returned unchanged.
    /// </summary>
    public Vector3 GetCenterPoint()
    {
        Vector3 centerpoint = this.transform.position;

        if (m_collider != null)
        {
            if (m_collider is CharacterController)
            {
                centerpoint += (transform.up * (m_collider as CharacterController).height * .5f);
            }
            if (m_collider is UnityEngine.CapsuleCollider)
            {
                centerpoint += (transform.up * (m_collider as UnityEngine.CapsuleCollider).height * .5f);
            }
            if (m_collider is UnityEngine.SphereCollider)
            {
                centerpoint += (transform.up * (m_collider as UnityEngine.SphereCollider).radius * .5f);
            }
        }

        return centerpoint;
    }

    /// <summary>
    /// Searches depth-first by cached object name, comparing each child before descending into it,
    /// and returns the first match or null. The parent itself is never compared.
    /// </summary>
    private GameObject FindChildRecursively(GameObject parentGo, string childName)
    {
        for (int childIter = 0; childIter < parentGo.transform.childCount; childIter++)
        {
            Transform childTransform = parentGo.transform.GetChild(childIter);
            if (UnityObjectNameCache.GetName(childTransform.gameObject).Equals(childName))
            {
                return childTransform.gameObject;
            }

            GameObject child = FindChildRecursively(childTransform.gameObject, childName);
            if (child != null)
            {
                return child;
            }
        }

        return null;
    }

    /// <summary>
    /// Found bones are cached by name. A missing bone is logged and returns null without being
    /// cached, so every request for it searches again.
    /// </summary>
    public GameObject FindBoneGameObject(string boneName)
    {

        if (!m_boneCache.ContainsKey(boneName))
        {
            GameObject tempPointer = FindChildRecursively(this.gameObject, boneName);
            if (tempPointer != null)
            {
                m_boneCache.Add(boneName, tempPointer);
            }
            else
            {
                GARLETORDebug.LogError("The requested bone: " + boneName + " couldn't be found on " + this.gameObject);
                return null;
            }

        }

        return m_boneCache[boneName];
    }

    /// <summary>
    /// RenderTexture contents can be lost, and IsCreated then reports false; in that case the
    /// combined model is rebuilt to regenerate the atlas. This only acts when the body's main
    /// texture is a RenderTexture.
    /// </summary>
    private void CheckAndFixBrokenTextureOnCombinedAtlas()
    {
        if (m_skinnedMeshRenderer != null)
        {
            var rend = m_skinnedMeshRenderer.GetComponent<Renderer>();
            if (rend != null)
            {
                Material mat = rend.sharedMaterial;
                if (mat != null)
                {
                    var tex = mat.mainTexture as RenderTexture;

                    if (tex != null && !tex.IsCreated())
                    {
                        // Try fixing the texture
                        BuildCombinedModel();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unloading needs no work here.
    /// </summary>
    public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
    {
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    /// <summary>
    /// Runs the armed equipment build once per reuse cycle: COMPOSITE_NONE attaches separate models
    /// and the other modes merge. Setup is marked complete even if the build returned early. Any
    /// other load only checks the atlas.
    /// </summary>
    public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
    {
        if (!m_setupComplete && m_readyToCombineModel)
        {
            if (CombineMesh == CombineMeshMode.COMPOSITE_NONE)
            {
                LoadCompositeModel();
            }
            else
            {
                BuildCombinedModel();
            }
            m_setupComplete = true;
        }
        else
        {
            CheckAndFixBrokenTextureOnCombinedAtlas();
        }

        // Runs on every load; skipped while m_skinnedMeshRenderer is not set.
        if (m_skinnedMeshRenderer != null && m_skinnedMeshRenderer.material == null)
        {
            // Takes the material from the first skinned renderer under this object, which can be
            // the same renderer.
            SkinnedMeshRenderer body = FindChildComponent<SkinnedMeshRenderer>(transform);
            if (body != null)
            {
                m_skinnedMeshRenderer.material = body.material;
            }
        }

        return TransitionManager.AsyncLoadOp.NoOpAndForget;
    }

    /// <summary>
    /// Load completion needs no work here.
    /// </summary>
    public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
    {
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    /// <summary>
    /// Adds a rarity-coloured light three units above the character and switches the body material
    /// to the elite shader, using the same colour as its rim. The previous shader is saved so that
    /// OnReuse can restore it.
    /// </summary>
    public void SetEliteRarity(int rarity)
    {
        Shader pixelEliteShader = Shader.Find("GARLETOR/PixelElite");
        if (m_skinnedMeshRenderer == null)
        {
            m_skinnedMeshRenderer = FindChildComponent<SkinnedMeshRenderer>(transform);
            if (m_skinnedMeshRenderer == null)
            {
                return;
            }
        }

        Color color = GameManager.Instance.SessionData.rarityColors.GetFrameColor(rarity);

        GameObject character = this.gameObject;

        GameObject eliteLight = Instantiate(Resources.Load("Misc/EliteLight")) as GameObject;
        eliteLight.transform.parent = character.transform;
        eliteLight.transform.localPosition = new Vector3(0, 3, 0);

        Light lightComp = eliteLight.GetComponent<Light>();
        lightComp.color = color;

        // Reading .material gives this renderer its own material instance, so only this
        // character's look changes.
        originalShader = m_skinnedMeshRenderer.material.shader;
        m_skinnedMeshRenderer.material.shader = pixelEliteShader;
        m_skinnedMeshRenderer.material.SetColor("_RimColor", color);
        m_skinnedMeshRenderer.material.SetTexture("_NoiseTex", Resources.Load("Misc/rg_noise_caustic") as Texture2D);
    }

    /// <summary>
    /// Regaining focus triggers the atlas check, because a render texture's contents can be lost
    /// while the app is unfocused.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            CheckAndFixBrokenTextureOnCombinedAtlas();
        }
    }

    /// <summary>
    /// Pairs a renderer with a texture and sorts by width plus height, smallest first. For example,
    /// 512x256 against 256x256 gives 768 minus 512, which is 256, so the first one sorts after the
    /// second.
    /// </summary>
    public class TextureSMRHelper : IComparable<TextureSMRHelper>
    {
        public Texture2D t;
        public SkinnedMeshRenderer smr;

        public TextureSMRHelper(SkinnedMeshRenderer _smr, Texture2D _t)
        {
            smr = _smr;
            t = _t;
        }

        public int CompareTo(TextureSMRHelper other)
        {
            return (t.width + t.height) - (other.t.width + other.t.height);
        }

    }
}

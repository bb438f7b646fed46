// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
// Rendering: cameras, renderers, materials, textures, meshes, lights, particles. They hold the
// state the code sets and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// A camera. Draws nothing; its screen and viewport conversions are a plain perspective (or
    /// orthographic) computation from its transform.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.FindObjects(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public int pixelWidth
        {
            get { return (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width); }
        }

        public int pixelHeight
        {
            get { return (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height); }
        }

        /// <summary>
        /// Always worked out from the pixel size here; Unity also lets code set aspect, which this
        /// stub gives no setter for.
        /// </summary>
        public float aspect
        {
            get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
        }

        /// <summary>
        /// Draws nothing and leaves targetTexture as it is, whereas Unity's Render draws the
        /// camera's view into its target.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>Half the height of the view at the distance.</summary>
        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        private float OffsetX
        {
            get { return (targetTexture != null ? targetTexture.width : Screen.width) * rect.x; }
        }

        private float OffsetY
        {
            get { return (targetTexture != null ? targetTexture.height : Screen.height) * rect.y; }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - OffsetX) / pixelWidth, (position.y - OffsetY) / pixelHeight, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(OffsetX + v.x * pixelWidth, OffsetY + v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
            return new Ray(near, far - near);
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    /// <summary>
    /// The view frustum's planes and the box test against them.
    /// </summary>
    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near and far planes, normals pointing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.forward, u = t.up, r = t.right;
            float near = camera.nearClipPlane, far = camera.farClipPlane;
            Vector3 nearCenter = p + f * near;
            Plane[] planes = new Plane[6];
            if (camera.orthographic)
            {
                float h = camera.orthographicSize, w = h * camera.aspect;
                planes[0] = new Plane(r, p - r * w);
                planes[1] = new Plane(-r, p + r * w);
                planes[2] = new Plane(u, p - u * h);
                planes[3] = new Plane(-u, p + u * h);
            }
            else
            {
                float h = (float)Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * camera.aspect;
                planes[0] = new Plane(Vector3.Cross(u, f - r * w), p);
                planes[1] = new Plane(Vector3.Cross(f + r * w, u), p);
                planes[2] = new Plane(Vector3.Cross(f - u * h, r), p);
                planes[3] = new Plane(Vector3.Cross(r, f + u * h), p);
            }
            planes[4] = new Plane(f, nearCenter);
            planes[5] = new Plane(-f, p + f * far);
            return planes;
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal, e = bounds.extents;
                float radius = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (plane.GetDistanceToPoint(bounds.center) < -radius)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public static int globalMaximumLOD { get; set; }

        /// <summary>The shader of that name (any name: the stand-in has no shader list).</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                s_shaders[name] = shader;
            }
            return shader;
        }
    }

    /// <summary>
    /// A material: its shader and the properties set on it.
    /// </summary>
    public class Material : Object
    {
        private Dictionary<string, object> m_properties = new Dictionary<string, object>();
        /// <summary>A renderer's own copy (Renderer.material).</summary>
        internal bool m_instance;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_properties = new Dictionary<string, object>(source.m_properties);
        }

        /// <summary>
        /// Takes the whole string as the shader's name and compiles nothing, unlike Unity, whose
        /// constructor built a shader from the source text.
        /// </summary>
        public Material(string contents)
        {
            shader = new Shader { name = contents };
        }

        internal Material()
        {
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { object t; return m_properties.TryGetValue("_MainTex", out t) ? (Texture)t : null; }
            set { m_properties["_MainTex"] = value; }
        }

        public void SetColor(string propertyName, Color color) { m_properties[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { m_properties[propertyName] = value; }
        public void SetTexture(string propertyName, Texture texture) { m_properties[propertyName] = texture; }

        /// <summary>Whether the property was set on the material (the stand-in's shaders
        /// declare nothing).</summary>
        public bool HasProperty(string propertyName)
        {
            return m_properties.ContainsKey(propertyName);
        }

        /// <summary>
        /// Always returns true and activates nothing, unlike Unity, which readies the pass for GL
        /// drawing and can return false.
        /// </summary>
        public bool SetPass(int pass)
        {
            return true;
        }

        internal override Object CloneObject()
        {
            Material copy = (Material)base.CloneObject();
            copy.m_properties = new Dictionary<string, object>(m_properties);
            return copy;
        }
    }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public int width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public int height
        {
            get { return m_height; }
            set { m_height = value; }
        }
    }

    /// <summary>
    /// A texture of a size. It holds no pixels: EncodeToPNG gives a blank image of its size,
    /// and LoadImage takes the size of a PNG.
    /// </summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        internal Texture2D() : this(2, 2)
        {
        }

        /// <summary>
        /// Reads only the width and height from the PNG header and keeps no pixels; JPG data, which
        /// Unity also loads, gives false here.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                return false;
            }
            m_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            m_height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        /// <summary>A transparent PNG of the texture's size.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, m_width);
            WriteInt(header, 4, m_height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + 4 * m_width];
                for (int y = 0; y < m_height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[12 + data.Length];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(chunk, 8 + data.Length, (int)~crc);
            png.Write(chunk, 0, chunk.Length);
        }

        /// <summary>Packs the textures into this one, in a row of shelves, and gives each one's
        /// place as a rect in 0..1 units.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            Rect[] rects = new Rect[textures.Length];
            int x = 0, y = 0, shelf = 0, width = 0;
            List<int[]> places = new List<int[]>();
            foreach (Texture2D t in textures)
            {
                int w = t == null ? 0 : t.width, h = t == null ? 0 : t.height;
                if (x > 0 && x + w > maximumAtlasSize)
                {
                    x = 0;
                    y += shelf + padding;
                    shelf = 0;
                }
                places.Add(new[] { x, y, w, h });
                x += w + padding;
                width = Math.Max(width, x - padding);
                shelf = Math.Max(shelf, h);
            }
            m_width = Math.Max(1, Math.Min(maximumAtlasSize, width));
            m_height = Math.Max(1, Math.Min(maximumAtlasSize, y + shelf));
            for (int i = 0; i < rects.Length; i++)
            {
                int[] p = places[i];
                rects[i] = new Rect((float)p[0] / m_width, (float)p[1] / m_height, (float)p[2] / m_width, (float)p[3] / m_height);
            }
            return rects;
        }
    }

    public class RenderTexture : Texture
    {
        private bool m_created;

        /// <summary>
        /// depth is ignored, and so is the format in the overload below.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            m_width = width;
            m_height = height;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
        }

        public static RenderTexture active { get; set; }

        public bool isPowerOfTwo { get; set; }

        /// <summary>
        /// Always makes a new texture, unlike Unity, which hands out textures from a pool that
        /// ReleaseTemporary returns them to.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public bool Create()
        {
            m_created = true;
            return true;
        }

        public bool IsCreated()
        {
            return m_created;
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    /// <summary>
    /// A mesh: the arrays the code sets; RecalculateBounds computes its bounds.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector3[] normals { get; set; }
        public Vector4[] tangents { get; set; }
        public Vector2[] uv { get; set; }
        public Color[] colors { get; set; }
        /// <summary>
        /// Setting triangles leaves bounds as they were, unlike Unity, which recalculates them;
        /// here only RecalculateBounds changes them.
        /// </summary>
        public int[] triangles { get; set; }
        public BoneWeight[] boneWeights { get; set; }
        public Matrix4x4[] bindposes { get; set; }
        public Bounds bounds { get; set; }

        public int vertexCount
        {
            get { return m_vertices.Length; }
        }

        /// <summary>
        /// Always 1 and has no setter, unlike Unity, where submeshes can be set.
        /// </summary>
        public int subMeshCount
        {
            get { return 1; }
        }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            normals = null;
            tangents = null;
            uv = null;
            colors = null;
            triangles = null;
            boneWeights = null;
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        /// <summary>
        /// Leaves normals as they are, unlike Unity, which computes them from the triangles.
        /// </summary>
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// Returns the shared mesh itself, creating one only when it is null, unlike Unity, which
        /// gives the renderer its own copy of the shared mesh the first time mesh is read.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    /// <summary>
    /// A renderer: materials and flags; bounds are a point at its position.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];

        public bool enabled { get; set; }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }

        public Renderer()
        {
            enabled = true;
        }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { m_materials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made when first asked for.</summary>
        public Material material
        {
            get
            {
                Material[] all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++)
                {
                    if (m_materials[i] != null && !m_materials[i].m_instance)
                    {
                        m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)", m_instance = true };
                    }
                }
                return (Material[])m_materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        /// <summary>
        /// Unity gives the world-space box of what the renderer draws.
        /// </summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; }

        public Bounds localBounds
        {
            get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
        public LightShadows shadows;
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Projector : Behaviour
    {
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    /// <summary>
    /// A particle system that emits nothing; it remembers whether it was played.
    /// </summary>
    public class ParticleSystem : Component
    {
        private bool m_playing;

        public bool enableEmission { get; set; }

        public bool isPlaying
        {
            get { return m_playing; }
        }

        /// <summary>
        /// Always 0, since nothing is emitted; Play only sets isPlaying.
        /// </summary>
        public int particleCount
        {
            get { return 0; }
        }

        public void Play()
        {
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; }

        public void Simulate(float deltaTime)
        {
        }
    }

    /// <summary>
    /// The quality levels; the level is remembered.
    /// </summary>
    public static class QualitySettings
    {
        private static int s_level = 5;

        /// <summary>
        /// A fixed list, where Unity gives the quality levels set in the project.
        /// </summary>
        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
        }

        public static int antiAliasing { get; set; }

        public static int GetQualityLevel()
        {
            return s_level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        /// <summary>
        /// applyExpensiveChanges is ignored.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }

    /// <summary>
    /// Editor drawing; nothing is drawn.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>
    /// Immediate-mode drawing; nothing is drawn.
    /// </summary>
    public static class GL
    {
        public const int LINES = 1;
        public const int QUADS = 7;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(Color c) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void Viewport(Rect pixelRect) { }
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing, unlike Unity's GUI.Box.
        /// </summary>
        public static void Box(Rect position, string text) { }
    }
}

// Stand-in for Unity's rendering types: cameras, renderers, materials, textures and IMGUI draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        Default = 7
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum ScaleMode
    {
        StretchToFill,
        ScaleAndCrop,
        ScaleToFit
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width = 1;
        [SerializeField] internal int m_Height = 1;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    // A blank picture of a known size: nothing is drawn, so every pixel stays black.
    public class Texture2D : Texture
    {
        [SerializeField] internal TextureFormat m_Format = TextureFormat.RGBA32;

        Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            m_Format = format;
        }

        public TextureFormat format { get { return m_Format; } }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public void Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public byte[] EncodeToPNG()
        {
            return Png.Encode(m_Width, m_Height, null);
        }

        // Reads the size from PNG bytes (the picture itself is not kept).
        public bool LoadImage(byte[] data)
        {
            if (!Png.ReadSize(data, out int w, out int h))
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();

        public static RenderTexture active { get; set; }

        RenderTexture() : this(256, 256, 24)
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
        }

        public int depth { get; set; }
        public bool isCreated { get; private set; }

        public bool Create()
        {
            isCreated = true;
            return true;
        }

        public void Release()
        {
            isCreated = false;
        }

        public bool IsCreated()
        {
            return isCreated;
        }

        public void DiscardContents()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            RenderTexture rt = pool.Find(t => t.m_Width == width && t.m_Height == height && t.depth == depthBuffer);
            if (rt is null)
            {
                return new RenderTexture(width, height, depthBuffer) { name = "TempBuffer" };
            }
            pool.Remove(rt);
            return rt;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return GetTemporary(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (!(temp is null) && !pool.Contains(temp))
            {
                pool.Add(temp);
            }
        }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Texture m_MainTexture;
        [NonSerialized] Shader m_Shader;

        Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Color = source.m_Color;
            m_MainTexture = source.m_MainTexture;
            m_Shader = source.m_Shader;
            name = source.name;
        }

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public int renderQueue { get; set; } = 3000;

        public void SetColor(string propertyName, Color c)
        {
            m_Color = c;
        }

        public Color GetColor(string propertyName)
        {
            return m_Color;
        }

        public void SetTexture(string propertyName, Texture t)
        {
            m_MainTexture = t;
        }

        public Texture GetTexture(string propertyName)
        {
            return m_MainTexture;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal Material m_Material;
        [NonSerialized] bool instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isVisible { get { return m_Enabled && go.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; instanced = false; }
        }

        // Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    m_Material = m_Material is null ? new Material((Shader)null) : new Material(m_Material);
                    m_Material.name += " (Instance)";
                    instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                instanced = true;
            }
        }

        public Material[] sharedMaterials
        {
            get { return m_Material is null ? new Material[0] : new[] { m_Material }; }
            set { sharedMaterial = value.Length > 0 ? value[0] : null; }
        }

        public Material[] materials
        {
            get { return new[] { material }; }
            set { material = value.Length > 0 ? value[0] : null; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
    }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_Depth;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public RenderTexture targetTexture { get; set; }
        public int renderCount { get; private set; }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Behaviour b in EngineLoop.Behaviours())
                {
                    if (b is Camera c && c.running)
                    {
                        if (c.go.CompareTag("MainCamera"))
                        {
                            return c;
                        }
                        first = first ?? c;
                    }
                }
                return first;
            }
        }

        public static Camera mainCamera { get { return main; } }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Behaviour b in EngineLoop.Behaviours())
                {
                    if (b is Camera c && c.running)
                    {
                        list.Add(c);
                    }
                }
                return list.ToArray();
            }
        }

        float TargetWidth { get { return targetTexture is null ? Screen.width : targetTexture.width; } }
        float TargetHeight { get { return targetTexture is null ? Screen.height : targetTexture.height; } }

        public Rect pixelRect
        {
            get { return new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight); }
        }

        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

        // Nothing is drawn; the count lets a caller see that a render was asked for.
        public void Render()
        {
            renderCount++;
        }

        // Viewport (0..1, 0..1, distance) <-> world, through the camera's position and rotation.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hh = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
            if (Mathf.Abs(hh) < 1e-6f)
            {
                hh = 1e-6f;
            }
            return new Vector3(v.x / (hh * aspect) * 0.5f + 0.5f, v.y / hh * 0.5f + 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 vp)
        {
            float hh = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * vp.z;
            Vector3 v = new Vector3((vp.x - 0.5f) * 2f * hh * aspect, (vp.y - 0.5f) * 2f * hh, vp.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 vp = WorldToViewportPoint(p);
            Rect r = pixelRect;
            return new Vector3(r.x + vp.x * r.width, r.y + vp.y * r.height, vp.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z));
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 vp)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + vp.x * r.width, r.y + vp.y * r.height, vp.z);
        }
    }

    public class WebCamTexture : Texture
    {
        public WebCamTexture()
        {
        }

        public WebCamTexture(int requestedWidth, int requestedHeight)
        {
            m_Width = requestedWidth;
            m_Height = requestedHeight;
        }

        // The device has no camera: nothing ever plays.
        public bool isPlaying { get { return false; } }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    // A minimal PNG writer and header reader.
    internal static class Png
    {
        static uint[] crcTable;

        internal static byte[] Encode(int width, int height, byte[] rgba)
        {
            width = Math.Max(width, 1);
            height = Math.Max(height, 1);
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int i = 4; i < row.Length; i += 4)
                {
                    row[i] = 255;
                }
                for (int y = 0; y < height; y++)
                {
                    if (rgba != null)
                    {
                        Array.Copy(rgba, (height - 1 - y) * width * 4, row, 1, width * 4);
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            WriteInt(ihdr, 0, width);
            WriteInt(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static bool ReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data is null || data.Length < 24 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(byte[] b, int start, int count, uint crc)
        {
            if (crcTable is null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    crcTable[n] = c;
                }
            }
            for (int i = start; i < start + count; i++)
            {
                crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}

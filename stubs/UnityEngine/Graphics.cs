// Stand-in for Unity's rendering types: cameras, renderers, materials and textures that draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public enum ScaleMode
    {
        ScaleAndCrop
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width = 1;
        [SerializeField] internal int m_Height = 1;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    // A blank picture of a known size: nothing is drawn, so every pixel stays black.
    public class Texture2D : Texture
    {
        Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// The format and mipmap arguments are ignored here; Unity honours them, and an RGB24
        /// texture in Unity has no alpha channel, while EncodeToPNG here always writes RGBA.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        /// <summary>
        /// Does nothing, so the texture's pixels never change; Unity copies the pixels from the
        /// active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Only the texture's width and height reach the PNG; Unity encodes the texture's actual
        /// pixel contents.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return Png.Encode(m_Width, m_Height);
        }

        // Takes the size from PNG bytes; the picture itself is not kept.
        public bool LoadImage(byte[] data)
        {
            // Only the PNG signature is checked, so JPG data, which Unity's LoadImage also
            // decodes, gives false here. The size comes from the IHDR width and height fields as
            // big-endian ints.
            if (data is null || data.Length < 24 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
            {
                return false;
            }
            m_Width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            m_Height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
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

        public int depth { get; set; }

        public void DiscardContents()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            RenderTexture rt = pool.Find(t => t.m_Width == width && t.m_Height == height && t.depth == depthBuffer);
            pool.Remove(rt);
            return rt ?? new RenderTexture(width, height, depthBuffer) { name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (!(temp is null) && !pool.Contains(temp))
            {
                pool.Add(temp);
            }
        }
    }

    public class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Texture m_MainTexture;

        public Material()
        {
        }

        public Material(Material source)
        {
            m_Color = source.m_Color;
            m_MainTexture = source.m_MainTexture;
            name = source.name;
        }

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal Material m_Material;
        [NonSerialized] bool instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    m_Material = m_Material is null ? new Material() : new Material(m_Material);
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
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                // Unity gives null when no enabled camera is tagged MainCamera; this stub falls
                // back to the first enabled camera.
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

        // Nothing is drawn.
        public void Render()
        {
        }

        Rect PixelRect
        {
            get
            {
                float w = targetTexture is null ? Screen.width : targetTexture.width;
                float h = targetTexture is null ? Screen.height : targetTexture.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        // Half the view height at a distance, from the field of view (no camera here is orthographic).
        float HalfHeight(float distance)
        {
            float hh = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return Mathf.Abs(hh) < 1e-6f ? 1e-6f : hh;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Rect r = PixelRect;
            float hh = HalfHeight(v.z), hw = hh * r.width / r.height;
            return new Vector3(r.x + (v.x / hw * 0.5f + 0.5f) * r.width, r.y + (v.y / hh * 0.5f + 0.5f) * r.height, v.z);
        }
    }

    // The device has no camera; the game only names this type.
    public class WebCamTexture : Texture
    {
    }

    // A minimal PNG writer for blank (opaque black) pictures.
    internal static class Png
    {
        static uint[] crcTable;

        internal static byte[] Encode(int width, int height)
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
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)(Crc(data, Crc(head, 0xFFFFFFFFu, 4)) ^ 0xFFFFFFFFu));
            s.Write(tail, 0, 4);
        }

        static uint Crc(byte[] b, uint crc, int start = 0)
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
            for (int i = start; i < b.Length; i++)
            {
                crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}

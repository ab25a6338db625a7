// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): renderers, sprites, cameras, materials, textures, particles and GUI labels. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true, m_WasVisible;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// The base renderer's bounds have zero size at the transform's position, unlike Unity,
        /// where they enclose the drawn geometry in world space.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>
        /// This stub counts a renderer as visible when its bounds overlap an axis-aligned box of
        /// half-height orthographicSize and half-width orthographicSize times aspect around a
        /// camera's position, ignoring rotation and perspective, unlike Unity, which uses actual
        /// culling by every camera, the Scene view included.
        /// </summary>
        public bool isVisible { get { return VisibleTo(Camera.allCameras); } }

        bool VisibleTo(Camera[] cameras)
        {
            if (!m_Enabled || m_Destroyed || !gameObject.activeInHierarchy) return false;
            Bounds b = bounds;
            foreach (Camera cam in cameras)
            {
                Vector3 c = cam.transform.position;
                float h = cam.orthographicSize, w = h * cam.aspect;
                if (b.min.x <= c.x + w && b.max.x >= c.x - w && b.min.y <= c.y + h && b.max.y >= c.y - h) return true;
            }
            return false;
        }

        internal static void UpdateVisibility()
        {
            Camera[] cameras = Camera.allCameras;
            foreach (Renderer r in World.Components.OfType<Renderer>().ToArray())
            {
                bool visible = r.VisibleTo(cameras);
                if (visible != r.m_WasVisible)
                {
                    r.m_WasVisible = visible;
                    SendAll(r, visible ? "OnBecameVisible" : "OnBecameInvisible");
                }
                if (visible) SendAll(r, "OnWillRenderObject");
            }
        }
        static void SendAll(Renderer r, string message)
        {
            if (!r.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour m in r.GetComponents<MonoBehaviour>())
                if (m.enabled) World.Send(m, message);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public bool flipX, flipY;
        public Sprite sprite = new Sprite();
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = sprite != null ? sprite.size : Vector2.zero;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
            }
        }
    }

    public class Sprite : Object
    {
        public Vector2 size = Vector2.one;
        public Texture2D texture = new Texture2D(100, 100);
        public Rect rect { get { return new Rect(0f, 0f, texture.width, texture.height); } }
        public Vector2 pivot { get { return new Vector2(texture.width / 2f, texture.height / 2f); } }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        /// <summary>
        /// Always 1 in this stub, unlike Unity, which gives the real number of mip levels.
        /// </summary>
        public int mipmapCount { get { return 1; } }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipChain arguments are ignored here, unlike Unity, which creates the
        /// texture with that format and mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        /// <summary>
        /// Empty in this stub, unlike Unity, which copies pixels from the active render target into
        /// the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        // A real PNG of the blank (black) pixels.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(new byte[width * 3], 0, width * 3); }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new List<byte>();
            header.AddRange(BigEndian(width)); header.AddRange(BigEndian(height));
            header.AddRange(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = type.Select(c => (byte)c).Concat(data).ToArray();
            s.Write(BigEndian(data.Length), 0, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian((int)~crc), 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTextureFormat format { get; private set; }
        /// <summary>
        /// The depth argument is ignored here, unlike Unity, which sets the depth buffer size from
        /// it.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return new RenderTexture(width, height, depthBuffer) { format = format };
        }
        /// <summary>
        /// Destroys the texture at once, unlike Unity, which returns it to a pool for later
        /// GetTemporary calls.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { DestroyImmediate(temp); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public int renderCount { get; private set; }
        public float aspect { get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; } }
        public static Camera[] allCameras
        {
            get { return World.Components.OfType<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray(); }
        }
        /// <summary>
        /// Only counts calls; nothing is drawn, unlike Unity, which renders the camera's view.
        /// </summary>
        public void Render() { renderCount++; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new shader for any name, unlike Unity, which gives null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public void SetInt(string name, int value) { m_Properties[name] = (float)value; }
        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { m_Properties[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public float GetFloat(string name) { return m_Properties.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public Vector4 GetVector(string name) { return m_Properties.TryGetValue(name, out object v) ? (v is Color c ? (Vector4)c : (Vector4)v) : Vector4.zero; }
        public Color GetColor(string name) { return m_Properties.TryGetValue(name, out object v) ? (v is Vector4 q ? new Color(q.x, q.y, q.z, q.w) : (Color)v) : Color.clear; }
        public Matrix4x4 GetMatrix(string name) { return m_Properties.TryGetValue(name, out object v) ? (Matrix4x4)v : Matrix4x4.identity; }
    }

    public static class Graphics
    {
        public static int blitCount { get; private set; }
        /// <summary>
        /// Only counts calls, unlike Unity, which copies the source into the destination.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { blitCount++; }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { blitCount++; }
    }

    public class ParticleSystem : Component
    {
        float m_StartTime = float.NegativeInfinity;
        public float duration { get; set; } = 1f;
        public void Play() { m_StartTime = Time.time; }
        /// <summary>
        /// Alive only for duration seconds after Play in this stub, unlike Unity, which also counts
        /// particles that are still live.
        /// </summary>
        public bool IsAlive() { return Time.time - m_StartTime < duration; }
        internal override void OnActiveChanged(bool active) { if (active) Play(); }
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static string lastLabel { get; private set; }
        /// <summary>
        /// Only records the text, unlike Unity, which draws the label during OnGUI.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; }
    }
}

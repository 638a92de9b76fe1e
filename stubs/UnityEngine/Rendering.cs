// Stand-in for the Unity engine: rendering data (renderers, materials, shaders, textures, meshes, text, particles, GUI, gizmos); nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool on = true;
        // Material slots; an array is never changed in place (a copied component may share it).
        Material[] mats;

        public bool enabled { get { return on; } set { on = value; } }

        // Nothing is drawn: a renderer counts as seen while it is enabled and its object is active.
        public bool isVisible { get { return on && gameObject != null && gameObject.activeInHierarchy; } }

        public Material[] sharedMaterials
        {
            get { return mats == null ? new Material[0] : (Material[])mats.Clone(); }
            set { mats = value == null ? null : (Material[])value.Clone(); }
        }

        // The first access gives this renderer its own copy of the shared material, as the engine does.
        public Material material
        {
            get { return Own(0); }
            set { SetSlot(0, value); }
        }

        public Material[] materials
        {
            get
            {
                if (mats == null || mats.Length == 0)
                    Own(0);
                Material[] result = new Material[mats.Length];
                for (int i = 0; i < mats.Length; i++)
                    result[i] = Own(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        Material Own(int slot)
        {
            Material m = mats != null && slot < mats.Length ? mats[slot] : null;
            if ((object)m != null && m.owner == this)
                return m;
            // A renderer with no material gets a blank default one (the missing art).
            Material copy = (object)m == null ? new Material(Shader.Find("Diffuse")) : new Material(m);
            if ((object)m != null)
                copy.name = m.name + " (Instance)";
            copy.owner = this;
            SetSlot(slot, copy);
            return copy;
        }

        void SetSlot(int slot, Material m)
        {
            int n = Math.Max(slot + 1, mats == null ? 0 : mats.Length);
            Material[] next = new Material[n];
            if (mats != null)
                Array.Copy(mats, next, mats.Length);
            next[slot] = m;
            mats = next;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        bool worldSpace = true;

        public bool useWorldSpace { get { return worldSpace; } set { worldSpace = value; } }

        // Widths are not kept: nothing reads them.
        public void SetWidth(float start, float end) { }

        public void SetVertexCount(int count)
        {
            Vector3[] next = new Vector3[Math.Max(0, count)];
            Array.Copy(points, next, Math.Min(points.Length, next.Length));
            points = next;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index);
                return;
            }
            Vector3[] next = (Vector3[])points.Clone();
            next[index] = position;
            points = next;
        }
    }

    public class Shader : Object
    {
        // Every shader name is known: the stand-in draws nothing, so any name will do.
        public static Shader Find(string name)
        {
            // Any name gives a new shader carrying that name, so even a misspelt name yields a
            // shader here, unlike Unity's Shader.Find, which returns null when it cannot find the
            // shader.
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        internal Renderer owner;   // the renderer this copy belongs to (see Renderer.material)
        Shader shaderRef;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Vector2 offset = Vector2.zero;
        Vector2 scale = Vector2.one;

        public Material(Shader shader)
        {
            shaderRef = shader;
            name = "New Material";
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shaderRef = source.shaderRef;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            offset = source.offset;
            scale = source.scale;
        }

        public Shader shader { get { return shaderRef; } set { shaderRef = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return offset; } set { offset = value; } }
        public Vector2 mainTextureScale { get { return scale; } set { scale = value; } }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public bool HasProperty(string propertyName)
        {
            // The answer comes only from "_MainTex" and the names already set on this material,
            // and the shader is never consulted; Unity answers from the shader's own property list
            // instead.
            return propertyName == "_MainTex" || colors.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
        }
    }

    public enum TextureFormat { RGB24, ARGB32 }

    public class Texture : Object
    {
        protected int w, h;
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public class Texture2D : Texture
    {
        TextureFormat fmt;
        Color32[] pixels;   // row 0 is the bottom row, as in the engine

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        /// <summary>
        /// The mipmap flag is ignored: only one level of width × height pixels is kept, whereas
        /// Unity builds a mipmap chain when the flag is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            w = width;
            h = height;
            fmt = format;
            pixels = new Color32[width * height];
        }

        /// <summary>
        /// Apply does nothing here, while Unity uploads the changed pixels to the GPU; EncodeToPNG
        /// reads the pixel array directly, so nothing here depends on Apply having run.
        /// </summary>
        public void Apply() { }

        // Reads from the screen (or RenderTexture.active); nothing is drawn, so it is all opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int rw = (int)source.width, rh = (int)source.height;
            Color32 black = new Color32(0, 0, 0, 255);
            for (int y = Math.Max(0, destY); y < Math.Min(h, destY + rh); y++)
                for (int x = Math.Max(0, destX); x < Math.Min(w, destX + rw); x++)
                    pixels[y * w + x] = black;
        }

        // A real PNG: 8-bit RGB (RGB24) or RGBA, rows top first, zlib-compressed, CRC-checked chunks.
        public byte[] EncodeToPNG()
        {
            bool alpha = fmt != TextureFormat.RGB24;
            int bpp = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + w * bpp];
                for (int y = h - 1; y >= 0; y--)
                {
                    row[0] = 0;   // filter: none
                    int o = 1;
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = pixels[y * w + x];
                        row[o++] = c.r; row[o++] = c.g; row[o++] = c.b;
                        if (alpha) row[o++] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            PutInt(ihdr, 0, w);
            PutInt(ihdr, 4, h);
            ihdr[8] = 8;                        // bit depth
            ihdr[9] = (byte)(alpha ? 6 : 2);    // colour type
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            PutInt(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }

        static uint[] crcTable;

        static uint Crc(uint crc, byte[] b, int start, int count)
        {
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            for (int i = start; i < start + count; i++)
                crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        // The render target ReadPixels reads from; null means the screen.
        public static RenderTexture active;

        /// <summary>
        /// The depth argument, which in Unity sets the bits of the depth buffer, is dropped; only
        /// the width and height are kept.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
        }
    }

    public class TextMesh : Component
    {
        string content = "";
        public string text { get { return content; } set { content = value; } }
    }

    public class ParticleEmitter : Component
    {
        bool emitting = true;
        float energyMin = 3f, energyMax = 3f;
        public bool emit { get { return emitting; } set { emitting = value; } }
        public float minEnergy { get { return energyMin; } set { energyMin = value; } }
        public float maxEnergy { get { return energyMax; } set { energyMax = value; } }
    }

    public class ParticleAnimator : Component
    {
        Color[] colors = { Color.white, Color.white, Color.white, Color.white, Color.white };
        public Color[] colorAnimation
        {
            get { return (Color[])colors.Clone(); }
            set { colors = (Color[])value.Clone(); }
        }
    }

    public class Mesh : Object
    {
        internal MeshFilter owner;   // the filter this copy belongs to (see MeshFilter.mesh)
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];

        public Mesh() { }

        Mesh(Mesh source)
        {
            name = source.name;
            verts = source.verts;
            tris = source.tris;
        }

        // Arrays are handed out and taken in as copies, as the engine does.
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }

        internal Mesh Copy() { return new Mesh(this); }

        // Joins the meshes into this one, each one's vertices moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            // mergeSubMeshes is ignored, so every entry ends up in one triangle list; Unity keeps
            // one submesh per entry when the flag is false.
            List<Vector3> v = new List<Vector3>();
            List<int> t = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if ((object)m == null)
                    continue;
                int start = v.Count;
                foreach (Vector3 p in m.verts)
                    v.Add(ci.transform.MultiplyPoint3x4(p));
                foreach (int i in m.tris)
                    t.Add(start + i);
            }
            verts = v.ToArray();
            tris = t.ToArray();
        }

        // Normals are not kept: nothing reads them.
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        Mesh shared;

        public Mesh sharedMesh { get { return shared; } set { shared = value; } }

        // The first access gives this filter its own copy of the shared mesh; a mesh set here is its own.
        public Mesh mesh
        {
            get
            {
                if ((object)shared != null && shared.owner == this)
                    return shared;
                Mesh m = (object)shared == null ? new Mesh() : shared.Copy();
                if ((object)shared != null)
                    m.name = shared.name + " Instance";
                m.owner = this;
                shared = m;
                return m;
            }
            set
            {
                shared = value;
                if ((object)value != null)
                    value.owner = this;
            }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    // Immediate-mode GUI: nothing is drawn and nothing is ever pressed.
    public static class GUILayout
    {
        // Stand-in record for tests: the text of every label drawn, in order.
        public static readonly List<string> Labels = new List<string>();

        public static void Label(string text) { Labels.Add(text); }
        static readonly HashSet<string> pressed = new HashSet<string>();

        // Stand-in for a finger on an immediate-mode button: the next Button drawn with this text
        // answers true, once.
        public static void Press(string text) { pressed.Add(text); }
        public static bool Button(string text) { return pressed.Remove(text); }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// Nothing is drawn and the colour is never read, unlike Unity, which draws the line in the
        /// Scene view while gizmos are being drawn.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

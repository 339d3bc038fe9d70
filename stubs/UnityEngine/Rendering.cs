// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders' property ids, textures (with PNG encoding),
// meshes and mesh filters hold their data; Graphics.DrawMesh, GUI and Gizmos draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static Shader standard;
		internal Shader() { }
		internal static Shader Standard { get { return standard ?? (standard = new Shader { name = "Standard" }); } }

		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
				return id;
			}
		}
	}

	/// <summary>Holds its properties by id; a colour never set reads as white (the usual shader default).</summary>
	public class Material : Object
	{
		static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");
		Dictionary<int, Color> colors = new Dictionary<int, Color>();
		Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		Dictionary<int, float> floats = new Dictionary<int, float>();
		/// <summary>The renderer whose own copy this is (see Renderer.material).</summary>
		internal Renderer owner;

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			if (ReferenceEquals(source, null)) throw new ArgumentNullException("source");
			shader = source.shader;
			colors = new Dictionary<int, Color>(source.colors);
			textures = new Dictionary<int, Texture>(source.textures);
			floats = new Dictionary<int, float>(source.floats);
			renderQueue = source.renderQueue;
			name = source.name;
		}
		internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
		public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }

		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return colors.TryGetValue(nameID, out var c) ? c : Color.white; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { colors[nameID] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID) { return textures.TryGetValue(nameID, out var t) ? t : null; }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { textures[nameID] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { floats[nameID] = value; }
		/// <summary>Host side: reads back what SetFloat stored (0 if never set).</summary>
		internal float GetFloat(string name) { return floats.TryGetValue(Shader.PropertyToID(name), out var f) ? f : 0f; }
	}

	public class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

		public MaterialPropertyBlock() { }
		internal MaterialPropertyBlock(MaterialPropertyBlock from)
		{
			colors = new Dictionary<int, Color>(from.colors);
			textures = new Dictionary<int, Texture>(from.textures);
		}
		public void SetColor(int nameID, Color value) { colors[nameID] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { textures[nameID] = value; }
	}

	/// <summary>
	/// `material` gives the renderer its own copy of its material on first use (a blank one if it has none) and keeps it,
	/// as Unity does; an Instantiate'd renderer gets its own copy when it first asks.
	/// </summary>
	public class Renderer : Component
	{
		Material _material;
		/// <summary>Host side: the values of the last SetPropertyBlock (null if none).</summary>
		internal MaterialPropertyBlock propertyBlock;

		public bool enabled { get; set; } = true;
		/// <summary>Host side: sets or reads the material without making a copy.</summary>
		internal Material sharedMaterial { get { return _material; } set { _material = value; } }
		public Material material
		{
			get
			{
				if (ReferenceEquals(_material, null)) _material = new Material(Shader.Standard) { name = "Default-Material (Instance)", owner = this };
				else if (!ReferenceEquals(_material.owner, this)) _material = new Material(_material) { name = _material.name + " (Instance)", owner = this };
				return _material;
			}
			set { _material = value; if (!ReferenceEquals(value, null)) value.owner = this; }
		}
		public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties == null ? null : new MaterialPropertyBlock(properties); }
	}

	public class MeshRenderer : Renderer { }

	/// <summary>No skinning: the baked mesh is the shared mesh's geometry.</summary>
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public void BakeMesh(Mesh mesh) { mesh.CopyFrom(ReferenceEquals(sharedMesh, null) ? new Mesh() : sharedMesh, true); }
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
		internal float startWidth = 1f, endWidth = 1f;

		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) { Debug.Log("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}
	}

	public enum TextAnchor { UpperLeft }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	/// <summary>Pixels are kept as Color32, row 0 at the bottom as in Unity.</summary>
	public class Texture2D : Texture
	{
		internal TextureFormat format;
		internal Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// mipChain is ignored: the stub keeps one pixel array and no mip levels, unlike Unity,
		/// which builds a mip chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			pixels = new Color32[width * height];
		}

		/// <summary>Copies the screen's rectangle in; nothing is drawn, so the screen reads as opaque black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int tx = destX + x, ty = destY + y;
					if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
					if (sx + x < 0 || sy + y < 0 || sx + x >= Screen.width || sy + y >= Screen.height) continue;
					pixels[ty * width + tx] = new Color32(0, 0, 0, 255);
				}
		}
		/// <summary>
		/// Does nothing here, because pixels are only held in memory, whereas Unity's Apply uploads
		/// pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public static class ImageConversion
	{
		/// <summary>A real PNG: 8-bit RGB for RGB24 textures, RGBA otherwise, rows from the top.</summary>
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			bool rgb = tex.format == TextureFormat.RGB24;
			int bpp = rgb ? 3 : 4, w = tex.width, h = tex.height;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + w * bpp];
				for (int y = h - 1; y >= 0; y--)
				{
					for (int x = 0; x < w; x++)
					{
						Color32 c = tex.pixels[y * w + x];
						int i = 1 + x * bpp;
						row[i] = c.r; row[i + 1] = c.g; row[i + 2] = c.b;
						if (!rgb) row[i + 3] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)w);
			BigEndian(ihdr, 4, (uint)h);
			ihdr[8] = 8; ihdr[9] = (byte)(rgb ? 2 : 6);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[4];
			BigEndian(head, 0, (uint)data.Length);
			s.Write(head, 0, 4);
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			BigEndian(head, 0, Crc(body));
			s.Write(head, 0, 4);
		}

		static uint[] crcTable;
		static uint Crc(byte[] data)
		{
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public struct BoneWeight
	{
		public float weight1 { get; set; }
	}

	/// <summary>
	/// Arrays are copied on get and set, as in Unity. A per-vertex array of another length than vertices is refused;
	/// changing the vertex count resizes the other per-vertex arrays; setting triangles makes one submesh and recalculates bounds.
	/// </summary>
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms;
		Vector4[] tans;
		Vector2[] uv0;
		Color[] cols;
		Color32[] cols32;
		BoneWeight[] weights;
		Matrix4x4[] binds;
		int[][] subs = { new int[0] };
		Bounds _bounds;
		/// <summary>The mesh filter whose own copy this is (see MeshFilter.mesh).</summary>
		internal MeshFilter owner;

		public Mesh() { }

		internal void CopyFrom(Mesh m, bool baked)
		{
			verts = m.verts; norms = m.norms; tans = m.tans; uv0 = m.uv0; cols = m.cols; cols32 = m.cols32;
			subs = m.subs; _bounds = m.bounds;
			weights = baked ? null : m.weights;
			binds = baked ? null : m.binds;
		}
		internal Mesh Copy(string copyName) { var m = new Mesh { name = copyName }; m.CopyFrom(this, false); return m; }
		internal override Object CloneAsset() { return Copy(name + "(Clone)"); }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
		/// <summary>Stores a per-vertex array (null when empty); false if its length doesn't match.</summary>
		bool Set<T>(ref T[] field, T[] value, string what)
		{
			if (value == null || value.Length == 0) { field = null; return true; }
			if (value.Length != verts.Length)
			{
				Debug.Log("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return false;
			}
			field = (T[])value.Clone();
			return true;
		}
		static void Resize<T>(ref T[] a, int n) { if (a != null) Array.Resize(ref a, n); }

		public Vector3[] vertices
		{
			get { return Copy(verts); }
			set
			{
				var v = Copy(value);
				if (v.Length != verts.Length)
				{
					Resize(ref norms, v.Length); Resize(ref tans, v.Length); Resize(ref uv0, v.Length);
					Resize(ref cols, v.Length); Resize(ref cols32, v.Length); Resize(ref weights, v.Length);
				}
				verts = v;
			}
		}
		public int vertexCount { get { return verts.Length; } }
		public Vector3[] normals { get { return Copy(norms); } set { Set(ref norms, value, "normals"); } }
		public Vector4[] tangents { get { return Copy(tans); } set { Set(ref tans, value, "tangents"); } }
		public Vector2[] uv { get { return Copy(uv0); } set { Set(ref uv0, value, "uv"); } }
		public BoneWeight[] boneWeights { get { return Copy(weights); } set { Set(ref weights, value, "boneWeights"); } }
		public Matrix4x4[] bindposes { get { return Copy(binds); } set { binds = Copy(value); } }
		public Color[] colors
		{
			get { return cols != null ? Copy(cols) : cols32 != null ? cols32.Select(c => (Color)c).ToArray() : new Color[0]; }
			set { if (Set(ref cols, value, "colors")) cols32 = null; }
		}
		public Color32[] colors32
		{
			get { return cols32 != null ? Copy(cols32) : cols != null ? cols.Select(c => (Color32)c).ToArray() : new Color32[0]; }
			set { if (Set(ref cols32, value, "colors32")) cols = null; }
		}

		public int[] triangles
		{
			get { return subs.SelectMany(s => s).ToArray(); }
			set
			{
				var t = Copy(value);
				if (t.Length % 3 != 0) { Debug.Log("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
				if (t.Any(i => i < 0 || i >= verts.Length))
				{
					Debug.Log("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + verts.Length);
					return;
				}
				subs = new[] { t };
				RecalculateBounds();
			}
		}
		public int subMeshCount
		{
			get { return subs.Length; }
			set
			{
				var n = new int[Math.Max(0, value)][];
				for (int i = 0; i < n.Length; i++) n[i] = i < subs.Length ? subs[i] : new int[0];
				subs = n;
			}
		}
		public int[] GetIndices(int submesh)
		{
			if (submesh < 0 || submesh >= subs.Length) { Debug.Log("Failed getting indices. Submesh index is out of bounds."); return new int[0]; }
			return Copy(subs[submesh]);
		}

		public Bounds bounds { get { return _bounds; } }
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { _bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (var v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			var b = new Bounds();
			b.SetMinMax(min, max);
			_bounds = b;
		}

		/// <summary>Each vertex gets the average of the unit normals of the triangles that use it.</summary>
		public void RecalculateNormals()
		{
			var n = new Vector3[verts.Length];
			foreach (var s in subs)
				for (int i = 0; i + 2 < s.Length; i += 3)
				{
					Vector3 a = verts[s[i]];
					Vector3 f = Unit(Vector3.Cross(verts[s[i + 1]] - a, verts[s[i + 2]] - a));
					n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = Unit(n[i]);
			norms = n.Length == 0 ? null : n;
		}
		static Vector3 Unit(Vector3 v)
		{
			double m = Math.Sqrt((double)v.x * v.x + (double)v.y * v.y + (double)v.z * v.z);
			return m > 0 ? new Vector3((float)(v.x / m), (float)(v.y / m), (float)(v.z / m)) : v;
		}

		/// <summary>
		/// An empty body: Unity takes this as a hint that the mesh will be updated often, but here
		/// it has no effect.
		/// </summary>
		public void MarkDynamic() { }
	}

	/// <summary>`mesh` gives the filter its own copy of a shared mesh on first use (a new mesh if it has none), as Unity does.</summary>
	public class MeshFilter : Component
	{
		Mesh _mesh;
		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }
		public Mesh mesh
		{
			get
			{
				if (ReferenceEquals(_mesh, null)) _mesh = new Mesh { owner = this };
				else if (!ReferenceEquals(_mesh.owner, this)) { _mesh = _mesh.Copy(_mesh.name + " Instance"); _mesh.owner = this; }
				return _mesh;
			}
			set { _mesh = value; if (!ReferenceEquals(value, null)) value.owner = this; }
		}
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}
}

// Stand-in for the Unity engine: rendering types (Renderer, Mesh, Material, Shader, Texture, Light, particles,
// lines, immediate-mode GUI). They hold their data and draw nothing.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {

	public enum TextAlignment {
		Left = 0,
		Center = 1,
		Right = 2
	}

	public enum ScaleMode {
		StretchToFill = 0
	}

	public enum LightType {
		Point = 2
	}

	public class Renderer : Component {
		Material m_Material;
		[NonSerialized] bool ownMaterial;

		// As in Unity, the first read gives this renderer its own copy of a material it shares (after Instantiate).
		public Material material {
			get {
				if (!ownMaterial && m_Material != null) m_Material = new Material(m_Material);
				ownMaterial = true;
				return m_Material;
			}
			set { m_Material = value; ownMaterial = true; }
		}

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
	}

	public class MeshRenderer : Renderer {
	}

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) {
			// Unlike Unity, where an index at or past positionCount is an error, this stub grows
			// the positions array to fit the index.
			if (index >= positions.Length) Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public class MeshFilter : Component {
		Mesh m_Mesh;

		// As in Unity, reading the mesh of an empty filter gives it a new one.
		public Mesh mesh {
			get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
			set { m_Mesh = value; }
		}
	}

	public class Mesh : Object {
		internal Vector3 boundsMin, boundsMax;

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];

		public void Clear() {
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			colors = new Color[0];
		}

		public void RecalculateBounds() {
			boundsMin = boundsMax = Vector3.zero;
			for (int i = 0; i < vertices.Length; i++) {
				Vector3 v = vertices[i];
				if (i == 0) { boundsMin = boundsMax = v; continue; }
				boundsMin = new Vector3(Math.Min(boundsMin.x, v.x), Math.Min(boundsMin.y, v.y), Math.Min(boundsMin.z, v.z));
				boundsMax = new Vector3(Math.Max(boundsMax.x, v.x), Math.Max(boundsMax.y, v.y), Math.Max(boundsMax.z, v.z));
			}
		}
	}

	public class Shader : Object {
		static readonly System.Collections.Generic.Dictionary<string, Shader> byName = new System.Collections.Generic.Dictionary<string, Shader>();

		// Nothing is drawn, so every shader the code names exists: one Shader per name.
		public static Shader Find(string name) {
			Shader s;
			// Unlike Unity, whose Find gives null for a name it does not know, this stub makes a
			// Shader for any name and hands back that same one on later calls.
			if (!byName.TryGetValue(name, out s)) {
				s = new Shader();
				s.name = name;
				byName[name] = s;
			}
			return s;
		}
	}

	public class Material : Object {
		internal Shader shader;
		readonly System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }

		internal Material(Material source) {
			shader = source.shader;
			name = source.name;
			properties = new System.Collections.Generic.Dictionary<string, object>(source.properties);
		}

		public Color color {
			get { object c; return properties.TryGetValue("_Color", out c) ? (Color)c : Color.white; }
			set { properties["_Color"] = value; }
		}

		public Texture mainTexture {
			get { object t; return properties.TryGetValue("_MainTex", out t) ? (Texture)t : null; }
			set { properties["_MainTex"] = value; }
		}

		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
		public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { properties[propertyName] = matrix; }
	}

	public class Texture : Object {
		internal int m_Width, m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Texture2D : Texture {
		// The encoded image as loaded (PNG or JPEG); pixels are not decoded.
		internal byte[] data;

		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

		// Reads the size from the PNG or JPEG header; false when the bytes are neither.
		public bool LoadImage(byte[] bytes) {
			int w, h;
			if (!ReadSize(bytes, out w, out h)) return false;
			m_Width = w;
			m_Height = h;
			data = bytes;
			return true;
		}

		/// <summary>
		/// Unity encodes the texture's decoded pixels, but this stub gives a copy of the loaded
		/// bytes only when they already are a PNG, and a transparent PNG of the texture's size for
		/// a JPEG or a texture with nothing loaded.
		/// </summary>
		public byte[] EncodeToPNG() {
			if (data != null && data.Length > 8 && data[0] == 0x89 && data[1] == (byte)'P') return (byte[])data.Clone();
			return BlankPng(m_Width, m_Height);
		}

		internal static bool ReadSize(byte[] b, out int w, out int h) {
			w = h = 0;
			if (b == null || b.Length < 24) return false;
			if (b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G') {
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return true;
			}
			if (b[0] == 0xFF && b[1] == 0xD8) {
				int i = 2;
				while (i + 9 < b.Length) {
					if (b[i] != 0xFF) { i++; continue; }
					byte marker = b[i + 1];
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0xFF) { i++; continue; }
					int len = (b[i + 2] << 8) | b[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
						h = (b[i + 5] << 8) | b[i + 6];
						w = (b[i + 7] << 8) | b[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		// A transparent RGBA PNG of the given size (the stand-in keeps no pixels of its own).
		internal static byte[] BlankPng(int width, int height) {
			width = Math.Max(width, 1);
			height = Math.Max(height, 1);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, width);
			BigEndian(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, int v) {
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] body) {
			byte[] len = new byte[4];
			BigEndian(len, 0, body.Length);
			s.Write(len, 0, 4);
			byte[] typed = new byte[4 + body.Length];
			for (int i = 0; i < 4; i++) typed[i] = (byte)type[i];
			Array.Copy(body, 0, typed, 4, body.Length);
			s.Write(typed, 0, typed.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in typed) {
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			byte[] c = new byte[4];
			BigEndian(c, 0, (int)(crc ^ 0xFFFFFFFF));
			s.Write(c, 0, 4);
		}
	}

	public class Light : Behaviour {
		public LightType type { get; set; }
		public float range { get; set; } = 10f;
		public float intensity { get; set; } = 1f;
	}

	public class ParticleSystem : Component {
		public bool enableEmission { get; set; } = true;
	}

	public static class GUI {
		public static Color color { get; set; } = Color.white;

		public static void Label(Rect position, string text) {
		}

		public static void DrawTexture(Rect position, Texture image) {
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) {
		}
	}
}

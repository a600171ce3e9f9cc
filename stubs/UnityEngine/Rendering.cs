// Stands in for the Unity engine: renderers, materials, textures, meshes, cameras and particles; they keep their state only (nothing is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		/// <summary>
		/// These bounds are a zero-size box at the transform's position. Unity's Renderer.bounds
		/// encloses the rendered geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { m_Materials = new Material[] { value }; } }
		public Material material
		{
			// This returns the shared material itself, making a blank one only when there is none.
			// Unity's renderer.material copies the shared material on first access, so that
			// changes affect this renderer only.
			get { if (m_Materials.Length == 0 || m_Materials[0] == null) m_Materials = new Material[] { new Material((Shader)null) }; return m_Materials[0]; }
			set { m_Materials = new Material[] { value }; }
		}
	}
	public class TrailRenderer : Renderer
	{
	}
	public class Shader : Object
	{
		Shader() { }
	}

	public class Material : Object
	{
		Dictionary<string, object> m_Props = new Dictionary<string, object>();
		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Color color { get { return Get("_Color", Color.white); } set { m_Props["_Color"] = value; } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { m_Props["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { m_Props["_MainTex_Offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", Vector2.one); } set { m_Props["_MainTex_Scale"] = value; } }
		T Get<T>(string n, T def) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : def; }
	}
	public class ProceduralMaterial : Material
	{
		ProceduralMaterial() : base((Shader)null) { }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		internal int m_Width = 2, m_Height = 2;
		protected Texture() { }
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The mipmap argument is ignored, and no mip levels exist.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); this.format = format;
			m_Pixels = new Color[m_Width * m_Height];
		}
		public TextureFormat format { get; private set; }
		/// <summary>
		/// Nothing is copied here, so the pixels keep their earlier values, at first all zero.
		/// Unity's ReadPixels copies pixels from the active render target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		// A real PNG of the texture's size and pixels (RGBA, 8 bit).
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++) for (int k = 0; k < 4; k++) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(m_Pixels[y * m_Width + x][k]) * 255f));
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			Be(ihdr, 0, (uint)m_Width); Be(ihdr, 4, (uint)m_Height); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Be(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			Be(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8); s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] c = new byte[4];
			Be(c, 0, ~crc);
			s.Write(c, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		RenderTexture() { }
		public static RenderTexture active { get; set; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// This hands back the shared mesh itself. Unity's MeshFilter.mesh duplicates the shared
		/// mesh on first access.
		/// </summary>
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Camera : Behaviour
	{
		// The enabled camera tagged MainCamera; when none is, the first camera on a scene placeholder (the scene's camera).
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject g in Headless.Engine.Objects)
				{
					Camera c = g.activeInHierarchy ? (Camera)g.Own(typeof(Camera)) : null;
					if (c == null || !c.enabled) continue;
					if (g.tag == "MainCamera") return c;
					if (first == null && g.m_Placeholder) first = c;
				}
				return first;
			}
		}
		public static Camera mainCamera { get { return main; } }

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// Nothing happens here. Unity's Camera.Render draws the camera's view into its target.
		/// </summary>
		public void Render() { }

		float HalfHeight(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			if (h == 0) return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(l.x / (2f * h * aspect) + 0.5f, l.y / (2f * h) + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewport(s)); }
		static Vector3 ScreenToViewport(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 v = ScreenToViewport(s), a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), b = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
			return new Ray(a, b - a);
		}
	}

	public class ParticleSystem : Component
	{
		bool m_Playing;
		double m_Start;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public bool enableEmission { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		/// <summary>
		/// The count is 1 while the system is alive and 0 otherwise, never the number of live
		/// particles as in Unity.
		/// </summary>
		public int particleCount { get { return IsAlive() ? 1 : 0; } }
		public float time { get { return m_Playing ? (float)(Time.s_Time - m_Start) : 0f; } set { m_Start = Time.s_Time - value; } }
		public bool isPlaying { get { return m_Playing && (loop || time < duration); } }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			if (!m_Playing || !isPlaying) m_Start = Time.s_Time;
			m_Playing = true;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false); }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			if (m_Playing && (loop || time < duration + startLifetime)) return true;
			if (withChildren) foreach (ParticleSystem p in Children()) if (p.IsAlive(false)) return true;
			return false;
		}
		List<ParticleSystem> Children()
		{
			List<ParticleSystem> r = new List<ParticleSystem>(gameObject.GetComponentsInChildren<ParticleSystem>(true));
			r.Remove(this);
			return r;
		}
	}
}

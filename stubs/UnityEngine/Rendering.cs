// Stands in for the Unity engine (UnityEngine): renderers, sprites, textures and materials. Nothing
// is drawn; textures keep real pixels, materials keep the values set on them, and renderers keep
// their sorting settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public sealed class Texture2D : Texture
	{
		Color[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			m_pixels = new Color[width * height];
			for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = new Color(0.804f, 0.804f, 0.804f, 1);
		}

		// The blank placeholder that stands for art that isn't shipped: opaque white.
		internal static Texture2D Placeholder(string name)
		{
			var t = new Texture2D(128, 128);
			for (int i = 0; i < t.m_pixels.Length; i++) t.m_pixels[i] = Color.white;
			t.name = name;
			return t;
		}

		internal override Object CloneAsset()
		{
			var copy = (Texture2D)base.CloneAsset();
			copy.m_pixels = (Color[])m_pixels.Clone();
			return copy;
		}

		int Index(int x, int y)
		{
			return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
		}
		public Color GetPixel(int x, int y) { return m_pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c;
		}
		public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_pixels, colors.Length);
		}
		/// <summary>
		/// Nothing is uploaded, because pixels live only in the array; SetPixel and SetPixels show
		/// up in GetPixel at once, with or without this call.
		/// </summary>
		public void Apply() { }

		// The screen is blank: reading it gives the camera's clear colour, black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
		}

		// Raw 8-bit RGB rows, bottom to top: what a photo save or share hands on.
		public byte[] EncodeToJPG()
		{
			var bytes = new byte[m_pixels.Length * 3];
			for (int i = 0; i < m_pixels.Length; i++)
			{
				Color32 c = m_pixels[i];
				bytes[i * 3] = c.r; bytes[i * 3 + 1] = c.g; bytes[i * 3 + 2] = c.b;
			}
			return bytes;
		}
	}

	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds
		{
			get
			{
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight);
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return new Sprite
			{
				name = texture != null ? texture.name : "",
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit
			};
		}
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, unlike Unity, which gives null for a shader it can't
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, object> m_values = new Dictionary<string, object>();
		/// <summary>
		/// The shader is ignored and not kept here, while in Unity the material draws with it; only
		/// the values set through SetTexture are kept.
		/// </summary>
		public Material(Shader shader) { }
		public Material(Material source)
		{
			m_values = new Dictionary<string, object>(source.m_values);
			name = source.name;
		}
		public void SetTexture(string name, Texture value) { m_values[name] = value; }
		internal override Object CloneAsset()
		{
			var copy = (Material)base.CloneAsset();
			copy.m_values = new Dictionary<string, object>(m_values);
			return copy;
		}
	}

	public class Renderer : Component
	{
		bool m_enabled = true;
		Material m_material;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		// Reading material gives this renderer its own copy, as in Unity.
		public Material material
		{
			get
			{
				if (m_material != null && !m_ownMaterial) { m_material = new Material(m_material); m_ownMaterial = true; }
				return m_material;
			}
			set { m_material = value; m_ownMaterial = false; }
		}
		[System.NonSerialized] bool m_ownMaterial;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get { return sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero; } }
		public bool flipX { get; set; }
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = sprite.bounds;
				return Physics2D.WorldBounds(transform, local.min, local.max);
			}
		}
	}
}

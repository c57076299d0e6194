using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Paints into the canvas texture shown by this object's SpriteRenderer, or erases it. The canvas
	/// starts as the source texture when erasing one, otherwise as the sprite it was given. Paint
	/// lays the source texture where there is one, else the pen tinted by penColor; the mask limits
	/// where it lands. Positions are screen positions; the canvas has 100 pixels to a unit.
	/// </summary>
	public class RenderTexturePainter : MonoBehaviour
	{
		public Texture penTex;
		public Color penColor = Color.white;
		public float brushScale = 1;
		public bool isErase = false;
		public Texture sourceTexture;
		[SerializeField] private Texture m_maskTexture;

		public bool isInited { get; private set; }

		private Texture2D m_picture;
		private Texture2D m_canvas;
		private bool m_isDrawing;
		private Vector2 m_lastPos;

		/// <summary>
		/// Paint already outside a new mask is cut away, as the mask hides it.
		/// </summary>
		public Texture maskTexture
		{
			get { return m_maskTexture; }
			set
			{
				m_maskTexture = value;
				if (isInited && m_maskTexture)
				{
					for (int y = 0; y < m_canvas.height; y++)
					{
						for (int x = 0; x < m_canvas.width; x++)
						{
							Color c = m_canvas.GetPixel(x, y);
							c.a *= MaskAlpha(x, y);
							m_canvas.SetPixel(x, y, c);
						}
					}
					m_canvas.Apply();
				}
			}
		}

		void Start()
		{
			if (!isInited)
			{
				Init();
			}
		}

		public void Init()
		{
			SpriteRenderer render = GetComponent<SpriteRenderer>();
			if (m_picture == null)
			{
				m_picture = render.sprite.texture;
			}
			Texture2D picture = Picture();
			m_canvas = new Texture2D(picture.width, picture.height, TextureFormat.ARGB32, false);
			render.sprite = Sprite.Create(m_canvas, new Rect(0, 0, m_canvas.width, m_canvas.height), Vector2.one * 0.5f, 100);
			isInited = true;
			m_isDrawing = false;
			ResetCanvas();
		}

		public void ResetCanvas()
		{
			m_canvas.SetPixels(Picture().GetPixels());
			m_canvas.Apply();
		}

		/// <summary>
		/// One stamp of the pen (penTex when pen is null), penScale times its size in canvas pixels.
		/// </summary>
		public void ClickDraw(Vector3 screenPos, Camera camera, Texture pen, float penScale)
		{
			Stamp(CanvasPos(screenPos, camera), (Texture2D)(pen ? pen : penTex), penScale);
			m_canvas.Apply();
		}

		/// <summary>
		/// Draws a stroke: the first call stamps once, later ones fill the line from the last
		/// position, until EndDraw.
		/// </summary>
		public void Drawing(Vector3 screenPos)
		{
			Vector2 pos = CanvasPos(screenPos, null);
			Texture2D pen = (Texture2D)penTex;
			if (m_isDrawing)
			{
				float step = Mathf.Max(1, pen.width * brushScale * 0.25f);
				int count = Mathf.CeilToInt(Vector2.Distance(m_lastPos, pos) / step);
				for (int i = 1; i <= count; i++)
				{
					Stamp(Vector2.Lerp(m_lastPos, pos, (float)i / count), pen, brushScale);
				}
			}
			else
			{
				Stamp(pos, pen, brushScale);
			}
			m_lastPos = pos;
			m_isDrawing = true;
			m_canvas.Apply();
		}

		public void EndDraw()
		{
			m_isDrawing = false;
		}

		private Texture2D Picture()
		{
			return isErase && sourceTexture ? (Texture2D)sourceTexture : m_picture;
		}

		private Vector2 CanvasPos(Vector3 screenPos, Camera camera)
		{
			if (!camera)
			{
				camera = Camera.main;
			}
			Vector3 local = transform.InverseTransformPoint(camera.ScreenToWorldPoint(screenPos));
			return new Vector2(local.x * 100 + m_canvas.width * 0.5f, local.y * 100 + m_canvas.height * 0.5f);
		}

		private float MaskAlpha(int x, int y)
		{
			Texture2D mask = (Texture2D)m_maskTexture;
			return mask.GetPixel(x * mask.width / m_canvas.width, y * mask.height / m_canvas.height).a;
		}

		private void Stamp(Vector2 center, Texture2D pen, float scale)
		{
			Texture2D source = sourceTexture as Texture2D;
			int width = Mathf.RoundToInt(pen.width * scale);
			int height = Mathf.RoundToInt(pen.height * scale);
			int left = Mathf.RoundToInt(center.x - width * 0.5f);
			int bottom = Mathf.RoundToInt(center.y - height * 0.5f);
			for (int j = 0; j < height; j++)
			{
				int y = bottom + j;
				if (y < 0 || y >= m_canvas.height)
				{
					continue;
				}
				for (int i = 0; i < width; i++)
				{
					int x = left + i;
					if (x < 0 || x >= m_canvas.width)
					{
						continue;
					}
					Color p = pen.GetPixel((int)(i / scale), (int)(j / scale));
					float alpha = p.a;
					if (m_maskTexture)
					{
						alpha *= MaskAlpha(x, y);
					}
					Color c = m_canvas.GetPixel(x, y);
					if (isErase)
					{
						c.a *= 1 - alpha;
					}
					else
					{
						Color ink = source ? source.GetPixel(x * source.width / m_canvas.width, y * source.height / m_canvas.height)
							: new Color(p.r, p.g, p.b, 1) * penColor;
						float k = alpha * ink.a;
						float a = k + c.a * (1 - k);
						if (a > 0)
						{
							c = new Color((ink.r * k + c.r * c.a * (1 - k)) / a, (ink.g * k + c.g * c.a * (1 - k)) / a,
								(ink.b * k + c.b * c.a * (1 - k)) / a, a);
						}
					}
					m_canvas.SetPixel(x, y, c);
				}
			}
		}
	}
}

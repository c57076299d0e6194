using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Measures how much of a texture has been painted: the texture is sampled every gridSize
	/// pixels, the opaque samples count, and each pen stamp marks those it covers. The texture lies
	/// on this object at 100 pixels to a unit, centred, and positions are screen positions.
	/// </summary>
	public class PaintCompleteChecker : MonoBehaviour
	{
		private Texture2D m_pen;
		private float m_penScale;
		private int m_gridSize;
		private int m_width;
		private int m_height;
		private int m_columns;
		private bool[] m_counted;
		private bool[] m_painted;
		private int m_total;
		private int m_paintedCount;

		/// <summary>
		/// The painted share of the counted samples, from 0 to 1.
		/// </summary>
		public float Progress
		{
			get { return (float)m_paintedCount / m_total; }
		}

		public void SetDataByTexture(Texture2D texture, Texture penTex, float penScale, int gridSize)
		{
			m_pen = (Texture2D)penTex;
			m_penScale = penScale;
			m_gridSize = gridSize;
			m_width = texture.width;
			m_height = texture.height;
			m_columns = Mathf.CeilToInt((float)m_width / gridSize);
			int rows = Mathf.CeilToInt((float)m_height / gridSize);
			m_counted = new bool[m_columns * rows];
			m_painted = new bool[m_columns * rows];
			m_total = 0;
			m_paintedCount = 0;
			for (int j = 0; j < rows; j++)
			{
				for (int i = 0; i < m_columns; i++)
				{
					int x = Mathf.Min(i * gridSize + gridSize / 2, m_width - 1);
					int y = Mathf.Min(j * gridSize + gridSize / 2, m_height - 1);
					if (texture.GetPixel(x, y).a > 0)
					{
						m_counted[j * m_columns + i] = true;
						m_total++;
					}
				}
			}
		}

		/// <summary>
		/// Marks the samples under one pen stamp as painted, or as unpainted again when erasing.
		/// </summary>
		public void ClickDraw(Vector3 screenPos, Camera camera, bool isErase)
		{
			if (!camera)
			{
				camera = Camera.main;
			}
			Vector3 local = transform.InverseTransformPoint(camera.ScreenToWorldPoint(screenPos));
			float penWidth = m_pen.width * m_penScale;
			float penHeight = m_pen.height * m_penScale;
			float left = local.x * 100 + m_width * 0.5f - penWidth * 0.5f;
			float bottom = local.y * 100 + m_height * 0.5f - penHeight * 0.5f;
			int rows = m_counted.Length / m_columns;
			for (int j = Mathf.Max(0, Mathf.FloorToInt(bottom / m_gridSize)); j < rows; j++)
			{
				float y = Mathf.Min(j * m_gridSize + m_gridSize / 2, m_height - 1) - bottom;
				if (y >= penHeight)
				{
					break;
				}
				for (int i = Mathf.Max(0, Mathf.FloorToInt(left / m_gridSize)); i < m_columns; i++)
				{
					float x = Mathf.Min(i * m_gridSize + m_gridSize / 2, m_width - 1) - left;
					if (x >= penWidth)
					{
						break;
					}
					int index = j * m_columns + i;
					if (x < 0 || y < 0 || !m_counted[index] || m_painted[index] != isErase)
					{
						continue;
					}
					if (m_pen.GetPixel((int)(x / m_penScale), (int)(y / m_penScale)).a > 0)
					{
						m_painted[index] = !isErase;
						m_paintedCount += isErase ? -1 : 1;
					}
				}
			}
		}

		public void Reset()
		{
			m_painted = new bool[m_counted.Length];
			m_paintedCount = 0;
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Reads a rectangle of the screen, given by its world corners, into a texture. A saved capture
	/// is kept in GameDatas.m_captureDic under this object's name.
	/// </summary>
	public class ScreenCaptureRect : MonoBehaviour
	{
		public Vector3 m_leftTop;
		public Vector3 m_rightBottom;

		/// <summary>
		/// What the capture is taken for; the screen read holds whatever is shown in the rectangle.
		/// </summary>
		private List<Transform> m_targets = new List<Transform>();

		public void SetLefTopPosition(Vector3 pos)
		{
			m_leftTop = pos;
		}

		public void SetRightBottomPosition(Vector3 pos)
		{
			m_rightBottom = pos;
		}

		public void AddCaptureTarget(Transform target)
		{
			m_targets.Add(target);
		}

		public Texture2D Capture(bool save)
		{
			Camera cam = Camera.main;
			Vector3 leftTop = cam.WorldToScreenPoint(m_leftTop);
			Vector3 rightBottom = cam.WorldToScreenPoint(m_rightBottom);
			int width = Mathf.RoundToInt(rightBottom.x - leftTop.x);
			int height = Mathf.RoundToInt(leftTop.y - rightBottom.y);
			Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
			texture.ReadPixels(new Rect(leftTop.x, rightBottom.y, width, height), 0, 0);
			texture.Apply();
			if (save)
			{
				GameDatas.Instance.m_captureDic[gameObject.name] = texture;
			}
			return texture;
		}
	}
}

/*
 * Derives the visible area from Camera.main's orthographic size and the screen's aspect, then
 * offsets anchor points from the camera's position by fractions of that area.
 */
using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// The screen's anchors and size in world units, seen through the orthographic main camera.
	/// </summary>
	public class Native2dScreenUtil
	{
		public static float GetScreenWidth()
		{
			// Example: orthographic size 5 on a 1920 by 1080 screen gives height 10 and width 10 ×
			// 1920 / 1080 ≈ 17.78.
			return GetScreenHeight() * Screen.width / Screen.height;
		}

		public static float GetScreenHeight()
		{
			return Camera.main.orthographicSize * 2;
		}

		private static Vector3 GetScreenPoint(float x, float y)
		{
			Vector3 center = Camera.main.transform.position;
			// x and y are fractions of width and height from the centre, ±0.5 being the edges; z
			// is always 0, not the camera's depth.
			return new Vector3(center.x + GetScreenWidth() * x, center.y + GetScreenHeight() * y, 0);
		}

		public static Vector3 GetScreenCenter() { return GetScreenPoint(0, 0); }
		public static Vector3 GetScreenTopCenter() { return GetScreenPoint(0, 0.5f); }
		public static Vector3 GetScreenBottomCenter() { return GetScreenPoint(0, -0.5f); }
		public static Vector3 GetScreenMiddleLeft() { return GetScreenPoint(-0.5f, 0); }
		public static Vector3 GetScreenMiddleRight() { return GetScreenPoint(0.5f, 0); }
		public static Vector3 GetScreenTopLeft() { return GetScreenPoint(-0.5f, 0.5f); }
		public static Vector3 GetScreenTopRight() { return GetScreenPoint(0.5f, 0.5f); }
		public static Vector3 GetScreenBottomLeft() { return GetScreenPoint(-0.5f, -0.5f); }
		public static Vector3 GetScreenBottomRight() { return GetScreenPoint(0.5f, -0.5f); }
	}
}

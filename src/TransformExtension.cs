/*
 * Sets one axis of a Transform's local scale by copying the Vector3, changing it and writing it
 * back.
 */
using UnityEngine;

namespace JALVETRO
{
	public static class TransformExtension
	{
		public static void SetLocalScaleX(this Transform t, float x)
		{
			Vector3 scale = t.localScale;
			scale.x = x;
			t.localScale = scale;
		}

		public static void SetLocalScaleY(this Transform t, float y)
		{
			Vector3 scale = t.localScale;
			scale.y = y;
			t.localScale = scale;
		}
	}
}

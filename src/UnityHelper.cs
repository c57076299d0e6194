using UnityEngine;

namespace JALVETRO
{
	public class UnityHelper
	{
		/// <summary>
		/// The point on the 2D world plane (z = 0) for a world position.
		/// </summary>
		public static Vector3 GetWorldPos(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, 0);
		}
	}
}

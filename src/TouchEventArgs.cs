using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// The first touch (or the mouse) in world units, as TouchManager hands it out.
	/// </summary>
	public class TouchEventArgs
	{
		public Vector2 touchedPos;

		public TouchEventArgs(Vector2 pos)
		{
			touchedPos = pos;
		}
	}
}

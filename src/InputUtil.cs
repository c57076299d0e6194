/*
 * Answers whether the pointer is over UI: isOnUI answers yes at once, a scene without an
 * EventSystem answers no, and otherwise the first touch is tested, or the mouse when nothing
 * touches.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALVETRO
{
	public class InputUtil
	{
		/// <summary>
		/// Set while a full-screen overlay covers the scene.
		/// </summary>
		public static bool isOnUI = false;

		public static bool CheckMouseOnUI()
		{
			if (isOnUI)
			{
				return true;
			}
			EventSystem eventSystem = EventSystem.current;
			if (eventSystem == null)
			{
				return false;
			}
			if (Input.touchCount > 0)
			{
				return eventSystem.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
			}
			return eventSystem.IsPointerOverGameObject();
		}
	}
}

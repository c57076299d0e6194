/*
 * Turns the first touch, or the left mouse button when no finger is down, into three events
 * carrying world positions. Update polls each frame: any touch wins and skips the mouse, a
 * stationary finger sends nothing, and a cancelled touch counts as ended.
 */
using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Persistent singleton that reads the first finger, or the mouse, every frame and hands its
	/// began, moved and ended phases to the listeners in world units. Disabling it stops them.
	/// </summary>
	public class TouchManager : MonoBehaviour
	{
		public TouchEventHandler onFirstTouchBegan;
		public TouchEventHandler onFirstTouchMoved;
		public TouchEventHandler onFirstTouchEnded;

		private Vector3 m_lastMousePos;

		private static TouchManager m_instance = null;
		public static TouchManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("[TouchManager]");
					// Awake runs during AddComponent, so the new component has already set itself
					// as the instance.
					return go.AddComponent<TouchManager>();
				}
				return m_instance;
			}
		}

		void Awake()
		{
			if (m_instance != null)
			{
				Destroy(this.gameObject);
			}
			else
			{
				m_instance = this;
				DontDestroyOnLoad(gameObject);
			}
		}

		void Update()
		{
			if (Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				switch (touch.phase)
				{
				case TouchPhase.Began:
					Dispatch(onFirstTouchBegan, touch.position);
					break;
				case TouchPhase.Moved:
					Dispatch(onFirstTouchMoved, touch.position);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					Dispatch(onFirstTouchEnded, touch.position);
					break;
				}
				return;
			}

			Vector3 mousePos = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				Dispatch(onFirstTouchBegan, mousePos);
			}
			else if (Input.GetMouseButton(0))
			{
				// Moved fires only on frames where the held mouse changed position, never on the
				// press frame itself.
				if (mousePos != m_lastMousePos)
				{
					Dispatch(onFirstTouchMoved, mousePos);
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				Dispatch(onFirstTouchEnded, mousePos);
			}
			m_lastMousePos = mousePos;
		}

		private void Dispatch(TouchEventHandler handler, Vector3 screenPos)
		{
			if (handler != null)
			{
				// Screen z is 0, and the world z is dropped when the Vector3 becomes the Vector2
				// argument.
				handler(new TouchEventArgs(Camera.main.ScreenToWorldPoint(screenPos)));
			}
		}
	}
}

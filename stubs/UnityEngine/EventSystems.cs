// Stands in for the Unity engine (UnityEngine.EventSystems). There is no UI raycast: a test or the
// host hands a pointer event to an object through ExecuteEvents, as the EventSystem does once its
// raycast has found the object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		// The pointer is over a UI object from the pointer-down that ExecuteEvents hands to one until
		// the pointer-up.
		public bool IsPointerOverGameObject() { return ExecuteEvents.s_pointerOnUI; }
		public bool IsPointerOverGameObject(int pointerId) { return ExecuteEvents.s_pointerOnUI; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 delta { get; set; }
		public bool dragging { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		internal static bool s_pointerOnUI;

		public static EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => { s_pointerOnUI = true; h.OnPointerDown((PointerEventData)e); };
		public static EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => { s_pointerOnUI = false; h.OnPointerUp((PointerEventData)e); };
		public static EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
		public static EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
		public static EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);

		// Every enabled handler of T on the object receives the event, as in Unity.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			var handlers = new List<T>();
			foreach (Component c in target.m_components)
			{
				var b = c as Behaviour;
				if (c is T && !c.m_destroyed && (b == null || b.isActiveAndEnabled)) handlers.Add((T)(object)c);
			}
			foreach (T h in handlers) functor(h, eventData);
			return handlers.Count > 0;
		}
	}
}

/*
 * Relays pointer clicks and presses on a GameObject to delegates that callers assign; Get returns
 * the object's one listener and adds it when absent, so every caller shares the same OnClick and
 * OnDown.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALVETRO
{
	public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
	{
		public delegate void VoidDelegate(GameObject go, PointerEventData eventData);
		/// <summary>
		/// These are plain delegate fields: assigning with = drops a handler another caller set
		/// earlier.
		/// </summary>
		public VoidDelegate OnClick;
		public VoidDelegate OnDown;

		static public EventTriggerListener Get(GameObject go)
		{
			EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
			if (listener == null)
			{
				listener = go.AddComponent<EventTriggerListener>();
			}
			return listener;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (OnClick != null)
			{
				OnClick(gameObject, eventData);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (OnDown != null)
			{
				OnDown(gameObject, eventData);
			}
		}
	}
}

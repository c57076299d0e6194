/*
 * Moves an item with the pointer through the EventSystem's callbacks, keeping the grab offset it
 * had at the press. A drag starts in OnPointerDown when dragOnPointerDown is set, otherwise in
 * OnBeginDrag or in any OnDrag that passes the check. It ends in OnPointerUp when no drag gesture
 * began, else in OnEndDrag. While dragging, the item's Graphic ignores raycasts, and BackPosition
 * returns the item to the slot it left, by tween or at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
	/// <summary>
	/// Drags a UI item with the pointer. With a scroll parent (see UGUIDragScroll) the drag starts
	/// only once DragValidCheckEvent accepts the gesture.
	/// </summary>
	public class UGUIDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum DragBackEffect
		{
			None,
			TweenPosition
		}

		public bool canDrag = true;
		/// <summary>
		/// When true, IsDragValid always passes, so DragValidCheckEvent is never consulted.
		/// </summary>
		public bool dragOnPointerDown = true;
		public bool releaseAutoBack = false;
		public DragBackEffect backEffect = DragBackEffect.None;
		public float backDuring = 0.5f;
		public Ease tweenEase = Ease.Linear;
		public bool sendHoverEvent = false;
		public string onHoverMethodName;
		public string onHoverOutMethodName;
		public LayerMask rayCastMask = Physics2D.DefaultRaycastLayers;
		public Transform triggerPos;

		public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
		public event Action<UGUIDrag, PointerEventData> OnDragAction;
		public event Action<UGUIDrag, PointerEventData> OnEndDragAction;
		public event Action<UGUIDrag> OnTweenOverAction;
		public event Func<PointerEventData, bool> DragValidCheckEvent;

		private bool m_isDragging = false;
		/// <summary>
		/// True from OnBeginDrag to OnEndDrag; it tells OnPointerUp whether a drag gesture will
		/// close the drag instead.
		/// </summary>
		private bool m_pointerDragging = false;
		private Vector3 m_startPos;
		private Vector3 m_offset;
		private Tweener m_backTween;

		public bool isDragging
		{
			get
			{
				return m_isDragging;
			}
		}

		void OnDisable()
		{
			m_isDragging = false;
			m_pointerDragging = false;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			m_pointerDragging = false;
			if (dragOnPointerDown)
			{
				BeginDrag(eventData);
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			m_pointerDragging = true;
			if (!m_isDragging && IsDragValid(eventData))
			{
				BeginDrag(eventData);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Without dragOnPointerDown the gesture may become an item drag at any move.
			if (!m_isDragging && !dragOnPointerDown && IsDragValid(eventData))
			{
				BeginDrag(eventData);
			}
			// Clearing canDrag mid-drag freezes the item without ending the drag.
			if (!m_isDragging || !canDrag)
			{
				return;
			}
			// Example: an item at (2, 1) pressed at (1.5, 1) has offset (0.5, 0), so a pointer at
			// (3, 4) puts it at (3.5, 4) with z unchanged.
			Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position) + m_offset;
			transform.position = new Vector3(pos.x, pos.y, transform.position.z);
			if (OnDragAction != null)
			{
				OnDragAction(this, eventData);
			}
			if (sendHoverEvent)
			{
				SendHoverEvent();
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			m_pointerDragging = false;
			if (m_isDragging)
			{
				EndDrag(eventData);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// A drag that moved ends with OnEndDrag, which comes after the pointer up.
			if (!m_pointerDragging && m_isDragging)
			{
				EndDrag(eventData);
			}
		}

		public void BackPosition()
		{
			if (m_backTween != null)
			{
				m_backTween.Kill();
				m_backTween = null;
			}
			if (backEffect == DragBackEffect.TweenPosition)
			{
				m_backTween = transform.DOLocalMove(m_startPos, backDuring).SetEase(tweenEase).OnComplete(TweenOver);
			}
			else
			{
				transform.localPosition = m_startPos;
				TweenOver();
			}
		}

		bool IsDragValid(PointerEventData eventData)
		{
			return dragOnPointerDown || DragValidCheckEvent == null || DragValidCheckEvent(eventData);
		}

		void BeginDrag(PointerEventData eventData)
		{
			// With canDrag false nothing starts, so the later drag callbacks do nothing.
			if (!canDrag)
			{
				return;
			}
			// Taken again mid-way back, the item keeps its slot as the place to go back to.
			if (m_backTween != null)
			{
				m_backTween.Kill();
				m_backTween = null;
			}
			else
			{
				m_startPos = transform.localPosition;
			}
			m_isDragging = true;
			// Measured from the press, not the current point, so an item picked up late in a
			// gesture jumps to where it would be had it followed the pointer from the press.
			m_offset = transform.position - Camera.main.ScreenToWorldPoint(eventData.pressPosition);
			m_offset.z = 0;
			Graphic graphic = GetComponent<Graphic>();
			if (graphic)
			{
				// So raycasts reach whatever lies beneath the dragged item; EndDrag turns it back
				// on.
				graphic.raycastTarget = false;
			}
			if (OnBeginDragAction != null)
			{
				OnBeginDragAction(this, eventData);
			}
		}

		void EndDrag(PointerEventData eventData)
		{
			m_isDragging = false;
			Graphic graphic = GetComponent<Graphic>();
			if (graphic)
			{
				graphic.raycastTarget = true;
			}
			if (OnEndDragAction != null)
			{
				OnEndDragAction(this, eventData);
			}
			if (releaseAutoBack)
			{
				BackPosition();
			}
		}

		void SendHoverEvent()
		{
			Transform trigger = triggerPos != null ? triggerPos : transform;
			// Colliders on the item itself are not filtered out and count as hits.
			Collider2D[] cols = Physics2D.OverlapPointAll(trigger.position, rayCastMask);
			if (cols.Length > 0)
			{
				SendMessage(onHoverMethodName, cols);
			}
			else
			{
				SendMessage(onHoverOutMethodName);
			}
		}

		// Back in its slot the item can be dragged again, also after a drop tool locked it.
		void TweenOver()
		{
			m_backTween = null;
			canDrag = true;
			enabled = true;
			if (OnTweenOverAction != null)
			{
				OnTweenOverAction(this);
			}
		}
	}
}

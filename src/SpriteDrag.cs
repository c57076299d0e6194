using System;
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
	/// <summary>
	/// Drags this world sprite with the first pointer. A press on the object's collider starts the
	/// drag, the sprite keeps its offset to the pointer, and the release ends it. While dragging,
	/// the colliders under triggerPos are sent by name to this object's components.
	/// </summary>
	public class SpriteDrag : MonoBehaviour
	{
		public enum DragBackEffect
		{
			None,
			TweenPosition
		}

		public event Func<bool> DragValidCheckEvent;
		public event Action<SpriteDrag> OnBeginDragAction;
		public event Action<SpriteDrag> OnDragAction;
		public event Action<SpriteDrag> OnEndDragAction;
		public event Action<SpriteDrag> OnTweenBackAction;

		public bool canDrag = true;
		public bool releaseAutoBack = false;
		public DragBackEffect backEffect = DragBackEffect.None;
		public float backDuring = 0.5f;

		/// <summary>
		/// The tool's hot spot; the object's own position when not set.
		/// </summary>
		public Transform triggerPos;
		public bool sendHoverEvent = false;
		public string onHoverMethodName;
		public string onHoverOutMethodName;

		private bool m_isDragging = false;
		private Vector3 m_offset;
		private Vector3 m_beginPos;
		private Tween m_backTween;

		void Start()
		{
			m_beginPos = transform.localPosition;
		}

		void OnEnable()
		{
			// Turned back on, the sprite can be picked again, also after a drop tool locked it.
			canDrag = true;
		}

		void OnDisable()
		{
			// Turning the drag off ends it at once, without the end event.
			m_isDragging = false;
		}

		void Update()
		{
			if (!m_isDragging)
			{
				if (Input.GetMouseButtonDown(0))
				{
					Vector3 pos = GetPointerPos();
					if (PickDrag(pos) == this && IsDragValid())
					{
						BeginDrag(pos);
					}
				}
				return;
			}

			MoveTo(GetPointerPos());
			if (Input.GetMouseButton(0))
			{
				if (OnDragAction != null)
				{
					OnDragAction(this);
				}
				if (m_isDragging)
				{
					SendHover();
				}
			}
			else
			{
				SendHover();
				// A hover handler may have taken the sprite over and ended the drag.
				if (!m_isDragging)
				{
					return;
				}
				m_isDragging = false;
				if (OnEndDragAction != null)
				{
					OnEndDragAction(this);
				}
				if (releaseAutoBack && enabled)
				{
					BackPosition();
				}
			}
		}

		/// <summary>
		/// Returns to where the last drag began, then turns dragging back on.
		/// </summary>
		public void BackPosition()
		{
			m_isDragging = false;
			if (m_backTween != null)
			{
				m_backTween.Kill();
				m_backTween = null;
			}
			if (backEffect == DragBackEffect.TweenPosition)
			{
				m_backTween = transform.DOLocalMove(m_beginPos, backDuring).OnComplete(OnBackOver);
			}
			else
			{
				transform.localPosition = m_beginPos;
				OnBackOver();
			}
		}

		private void OnBackOver()
		{
			m_backTween = null;
			enabled = true;
			canDrag = true;
			if (OnTweenBackAction != null)
			{
				OnTweenBackAction(this);
			}
		}

		private void BeginDrag(Vector3 pos)
		{
			// The pointer takes the sprite from any tween still moving it.
			transform.DOKill();
			m_backTween = null;
			m_isDragging = true;
			m_beginPos = transform.localPosition;
			m_offset = transform.position - pos;
			if (OnBeginDragAction != null)
			{
				OnBeginDragAction(this);
			}
		}

		private void MoveTo(Vector3 pos)
		{
			transform.position = new Vector3(pos.x + m_offset.x, pos.y + m_offset.y, transform.position.z);
		}

		private void SendHover()
		{
			if (!sendHoverEvent)
			{
				return;
			}
			Vector3 point = triggerPos != null ? triggerPos.position : transform.position;
			Collider2D[] hits = Physics2D.OverlapPointAll(point);
			Collider2D[] others = Array.FindAll(hits, col => !col.transform.IsChildOf(transform));
			if (others.Length > 0)
			{
				gameObject.SendMessage(onHoverMethodName, others);
			}
			else
			{
				gameObject.SendMessage(onHoverOutMethodName);
			}
		}

		private bool IsDragValid()
		{
			if (!canDrag)
			{
				return false;
			}
			if (DragValidCheckEvent != null)
			{
				foreach (Func<bool> check in DragValidCheckEvent.GetInvocationList())
				{
					if (!check())
					{
						return false;
					}
				}
			}
			return true;
		}

		private static Vector3 GetPointerPos()
		{
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			pos.z = 0;
			return pos;
		}

		/// <summary>
		/// The first draggable sprite under the pointer; every SpriteDrag finds the same one, so a
		/// press starts one drag only.
		/// </summary>
		private static SpriteDrag PickDrag(Vector3 pos)
		{
			foreach (Collider2D col in Physics2D.OverlapPointAll(pos))
			{
				SpriteDrag drag = col.GetComponent<SpriteDrag>();
				if (drag != null && drag.isActiveAndEnabled && drag.canDrag)
				{
					return drag;
				}
			}
			return null;
		}
	}
}

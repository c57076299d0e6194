using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace JALVETRO
{
	/// <summary>
	/// A scroll view that stops on whole pages: each child of content is one page the size of this
	/// view, page 0 at content's zero position.
	/// </summary>
	public class PageView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = false;

		private int m_currentPage = 0;
		private Tweener m_tween;

		public int currentPage
		{
			get
			{
				return m_currentPage;
			}
		}

		public void GotoPage(int page, bool animated)
		{
			m_currentPage = Mathf.Clamp(page, 0, content.childCount - 1);
			StopTween();
			Vector2 size = ((RectTransform)transform).rect.size;
			Vector2 target = content.anchoredPosition;
			if (horizontal)
			{
				target.x = -m_currentPage * size.x;
			}
			else
			{
				target.y = m_currentPage * size.y;
			}
			if (animated)
			{
				Vector3 offset = target - content.anchoredPosition;
				m_tween = content.DOLocalMove(content.localPosition + offset, 0.3f);
			}
			else
			{
				content.anchoredPosition = target;
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			StopTween();
		}

		public void OnDrag(PointerEventData eventData)
		{
			Vector3 before = content.parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta));
			Vector3 now = content.parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(eventData.position));
			Vector2 delta = now - before;
			if (horizontal)
			{
				delta.y = 0;
			}
			else
			{
				delta.x = 0;
			}
			content.anchoredPosition += delta;
		}

		/// <summary>
		/// Goes to the nearest page; a quick flick (more than 10 pixels in the last move) turns at
		/// least one page that way.
		/// </summary>
		public void OnEndDrag(PointerEventData eventData)
		{
			Vector2 size = ((RectTransform)transform).rect.size;
			int page;
			float speed;
			if (horizontal)
			{
				page = Mathf.RoundToInt(-content.anchoredPosition.x / size.x);
				speed = -eventData.delta.x;
			}
			else
			{
				page = Mathf.RoundToInt(content.anchoredPosition.y / size.y);
				speed = eventData.delta.y;
			}
			if (page == m_currentPage && Mathf.Abs(speed) > 10)
			{
				page += speed > 0 ? 1 : -1;
			}
			GotoPage(page, true);
		}

		void StopTween()
		{
			if (m_tween != null)
			{
				m_tween.Kill();
				m_tween = null;
			}
		}
	}
}

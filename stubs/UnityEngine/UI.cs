// Stands in for the Unity engine (UnityEngine.UI and the canvas types in UnityEngine): graphics keep
// their values; nothing is drawn. A GridLayoutGroup lays out its children as Unity's layout pass does.
using UnityEngine.EventSystems;

namespace UnityEngine
{

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : MonoBehaviour
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public override void SetNativeSize()
		{
			if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size * (100f / sprite.pixelsPerUnit);
		}
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public class Mask : MonoBehaviour { }

	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
		public RectOffset padding { get; set; } = new RectOffset();

		string m_laidOut;

		// Before the canvas is drawn, once its children or size have changed: cells from the upper
		// left, row by row, as many to a row as the width holds (the default corner, axis and
		// constraint).
		void LateUpdate()
		{
			var rt = transform as RectTransform;
			var cells = new System.Collections.Generic.List<RectTransform>();
			foreach (Transform child in transform)
			{
				if (child is RectTransform && child.gameObject.activeSelf) cells.Add((RectTransform)child);
			}
			string state = cells.Count + " " + rt.rect.size + " " + cellSize + " " + spacing;
			if (state == m_laidOut) return;
			m_laidOut = state;
			int columns = Mathf.Max(1, Mathf.FloorToInt((rt.rect.width - padding.left - padding.right + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
			for (int i = 0; i < cells.Count; i++)
			{
				RectTransform c = cells[i];
				c.anchorMin = c.anchorMax = new Vector2(0, 1);
				c.sizeDelta = cellSize;
				c.anchoredPosition = new Vector2(padding.left + i % columns * (cellSize.x + spacing.x) + cellSize.x * c.pivot.x,
					-(padding.top + i / columns * (cellSize.y + spacing.y) + cellSize.y * (1 - c.pivot.y)));
			}
		}
	}

	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;

		public virtual void OnBeginDrag(PointerEventData eventData) { }
		// The content follows the pointer along the enabled axes, in the canvas's units.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null || !IsActive()) return;
			Vector3 before = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
			Vector3 now = Camera.main.ScreenToWorldPoint(eventData.position);
			Transform parent = content.parent;
			Vector2 delta = parent != null ? (Vector2)(parent.InverseTransformPoint(now) - parent.InverseTransformPoint(before)) : (Vector2)(now - before);
			if (!horizontal) delta.x = 0;
			if (!vertical) delta.y = 0;
			content.anchoredPosition += delta;
		}
		public virtual void OnEndDrag(PointerEventData eventData) { }
		public bool IsActive() { return isActiveAndEnabled; }
	}
}

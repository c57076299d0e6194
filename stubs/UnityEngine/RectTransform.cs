// Stands in for the Unity engine (UnityEngine): RectTransform, with Unity's anchor arithmetic
// (anchoredPosition, sizeDelta, anchors, pivot, rect); only a GridLayoutGroup lays out its children.
namespace UnityEngine
{
	/// <summary>
	/// Only localPosition is stored, so when the parent's rect changes the anchored position shifts
	/// while the object stays put; Unity instead keeps anchoredPosition and moves localPosition.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_sizeDelta = new Vector2(100, 100);

		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			var r = t as RectTransform;
			if (r == null) return;
			m_anchorMin = r.m_anchorMin; m_anchorMax = r.m_anchorMax; m_pivot = r.m_pivot; m_sizeDelta = r.m_sizeDelta;
		}

		RectTransform ParentRect { get { return parent as RectTransform; } }

		Vector2 AnchorReference
		{
			get
			{
				RectTransform p = ParentRect;
				if (p == null) return Vector2.zero;
				Rect pr = p.rect;
				Vector2 a = m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot);
				return pr.min + Vector2.Scale(pr.size, a);
			}
		}

		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - AnchorReference; }
			set { Vector2 p = AnchorReference + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

		public Rect rect
		{
			get
			{
				RectTransform p = ParentRect;
				Vector2 size = m_sizeDelta;
				if (p != null) size += Vector2.Scale(p.rect.size, m_anchorMax - m_anchorMin);
				return new Rect(-Vector2.Scale(size, m_pivot), size);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			RectTransform p = ParentRect;
			Vector2 parentSize = p != null ? p.rect.size : Vector2.zero;
			Vector2 d = m_sizeDelta;
			int i = (int)axis;
			float stretch = (i == 0 ? m_anchorMax.x - m_anchorMin.x : m_anchorMax.y - m_anchorMin.y) * (i == 0 ? parentSize.x : parentSize.y);
			if (i == 0) d.x = size - stretch; else d.y = size - stretch;
			m_sizeDelta = d;
		}
	}
}

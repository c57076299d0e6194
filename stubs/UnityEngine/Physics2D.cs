// Stands in for the Unity engine (UnityEngine): 2D physics queries against collider shapes (box,
// circle, polygon). There is no simulation: rigidbodies keep their settings and nothing moves by
// itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		/// <summary>
		/// Only the names in this fixed table resolve and any other gives -1, whereas Unity looks
		/// the name up among the project's defined layers.
		/// </summary>
		public static int NameToLayer(string name) { return System.Array.IndexOf(s_names, name); }
	}

	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	public sealed class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType { get; set; }
		public float gravityScale { get; set; } = 1;
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public Bounds bounds
		{
			get
			{
				Vector2 min, max;
				LocalExtent(out min, out max);
				return Physics2D.WorldBounds(transform, min + offset, max + offset);
			}
		}
		internal abstract void LocalExtent(out Vector2 min, out Vector2 max);
		internal abstract bool ContainsLocal(Vector2 p);
		public bool OverlapPoint(Vector2 point)
		{
			return ContainsLocal((Vector2)transform.InverseTransformPoint(point) - offset);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override void LocalExtent(out Vector2 min, out Vector2 max) { max = size * 0.5f; min = -max; }
		internal override bool ContainsLocal(Vector2 p) { return Mathf.Abs(p.x) <= size.x / 2 && Mathf.Abs(p.y) <= size.y / 2; }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override void LocalExtent(out Vector2 min, out Vector2 max) { max = Vector2.one * radius; min = -max; }
		internal override bool ContainsLocal(Vector2 p) { return p.sqrMagnitude <= radius * radius; }
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		internal override void LocalExtent(out Vector2 min, out Vector2 max)
		{
			min = new Vector2(points.Min(p => p.x), points.Min(p => p.y));
			max = new Vector2(points.Max(p => p.x), points.Max(p => p.y));
		}
		internal override bool ContainsLocal(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
			{
				Vector2 a = points[i], b = points[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
			}
			return inside;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~4;

		internal static Bounds WorldBounds(Transform t, Vector2 min, Vector2 max)
		{
			var b = new Bounds(t.TransformPoint(min), Vector3.zero);
			b.Encapsulate(t.TransformPoint(new Vector3(max.x, min.y)));
			b.Encapsulate(t.TransformPoint(new Vector3(min.x, max.y)));
			b.Encapsulate(t.TransformPoint(max));
			Vector3 c = b.center;
			c.z = t.position.z;
			Vector3 size = b.size;
			size.z = 0;
			return new Bounds(c, size);
		}

		static IEnumerable<Collider2D> Colliders(int layerMask)
		{
			return Headless.AllComponents(typeof(Collider2D)).Cast<Collider2D>()
				.Where(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0)
				.OrderBy(c => c.transform.position.z);
		}

		public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			return Colliders(layerMask).Where(c => c.OverlapPoint(point)).ToArray();
		}

		// A ray of zero direction or distance is a point query, as the game's pickers use it.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			// The ray is sampled every 0.01 units, so a hit's point is the first sample found
			// inside the shape rather than the exact edge, and hits follow the z order of
			// Colliders; Unity computes the exact contact and sorts hits by distance along the
			// ray.
			var hits = new List<RaycastHit2D>();
			float length = direction.sqrMagnitude < 1e-10f ? 0 : distance;
			Vector2 step = direction.normalized;
			foreach (Collider2D c in Colliders(layerMask))
			{
				for (float d = 0; d <= length; d += 0.01f)
				{
					Vector2 p = origin + step * d;
					if (c.OverlapPoint(p)) { hits.Add(new RaycastHit2D { collider = c, point = p }); break; }
				}
			}
			return hits.ToArray();
		}
	}
}

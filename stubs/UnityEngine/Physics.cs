// Stands in for Unity's engine API: colliders and Physics raycasts against the world bounds of active, enabled
// colliders (no simulation).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// World-space axis-aligned bounds; a plain Collider has none.
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				var s = Vector3.Scale(size, transform.lossyScale);
				// Rotation is ignored here, while Unity's bounds enclose the rotated box.
				return new Bounds(transform.TransformPoint(center), new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider?.transform;
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4; // everything but "Ignore Raycast" (layer 2)

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			var hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		/// Hits sorted by distance.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (var c in Engine.Components<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var b = c.bounds;
				if (b.extents == Vector3.zero) continue;
				if (Slab(ray, b, out float d) && d <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static bool Slab(Ray ray, Bounds b, out float dist)
		{
			// A ray that starts inside a box hits it at distance 0 here, while Unity's raycasts
			// miss colliders that contain their origin.
			float tmin = 0f, tmax = float.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
			dist = 0;
			for (int i = 0; i < 3; i++)
			{
				if (System.Math.Abs(ds[i]) < 1e-8f) { if (os[i] < los[i] || os[i] > his[i]) return false; continue; }
				float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = System.Math.Max(tmin, t1); tmax = System.Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			dist = tmin;
			return true;
		}
	}
}

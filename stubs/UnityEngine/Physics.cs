// Stand-in for the Unity engine: colliders and Physics.Raycast against the box and sphere colliders of live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Collider : Component {
		public bool isTrigger { get; set; }
		internal bool enabled = true;

		// Distance along the (unit) ray to this collider, or -1 when it is missed.
		internal virtual float Intersect(Ray ray) { return -1f; }
	}

	public class BoxCollider : Collider {
		Vector3 m_Center = Vector3.zero;
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		// Slab test in the object's own space: rotation and scale are honoured, the ray parameter is kept.
		internal override float Intersect(Ray ray) {
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			Vector3 o = w2l.MultiplyPoint3x4(ray.origin);
			Vector3 d = w2l.MultiplyVector(ray.direction);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z };
			float[] lo = { m_Center.x - Math.Abs(m_Size.x) / 2f, m_Center.y - Math.Abs(m_Size.y) / 2f, m_Center.z - Math.Abs(m_Size.z) / 2f };
			float[] hi = { m_Center.x + Math.Abs(m_Size.x) / 2f, m_Center.y + Math.Abs(m_Size.y) / 2f, m_Center.z + Math.Abs(m_Size.z) / 2f };
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(dd[i]) < 1e-12f) {
					if (oo[i] < lo[i] || oo[i] > hi[i]) return -1f;
					continue;
				}
				float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return -1f;
			}
			if (tmax < 0f) return -1f;
			return tmin >= 0f ? tmin : 0f;
		}
	}

	public class SphereCollider : Collider {
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override float Intersect(Ray ray) {
			Transform t = transform;
			Vector3 c = t.TransformPoint(m_Center);
			Vector3 s = t.lossyScale;
			float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			if (disc < 0f) return -1f;
			float sq = (float)Math.Sqrt(disc);
			float t0 = -b - sq, t1 = -b + sq;
			if (t1 < 0f) return -1f;
			return t0 >= 0f ? t0 : 0f;
		}
	}

	public struct RaycastHit {
		internal Collider m_Collider;

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
	}

	public static class Physics {
		// The nearest box or sphere collider of a live (active in hierarchy) scene object wins.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			return Raycast(ray, out hitInfo, null);
		}

		// With a filter: only colliders it accepts are hit (the UI camera's own hierarchy, as Unity's layer masks do).
		internal static bool Raycast(Ray ray, out RaycastHit hitInfo, Predicate<Collider> accept) {
			hitInfo = new RaycastHit();
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in Scene.roots.ToArray()) {
				if (root.m_Active) CollectActive(root, all);
			}
			float best = float.PositiveInfinity;
			bool hit = false;
			foreach (GameObject go in all) {
				foreach (Component c in go.components) {
					Collider col = c as Collider;
					if (col == null || col.destroyed || !col.enabled || (accept != null && !accept(col))) continue;
					float t = col.Intersect(ray);
					if (t < 0f || t >= best) continue;
					best = t;
					hit = true;
					hitInfo.m_Collider = col;
				}
			}
			return hit;
		}

		static void CollectActive(GameObject go, List<GameObject> into) {
			into.Add(go);
			foreach (Transform c in go.transform.children) {
				if (c.gameObject.m_Active) CollectActive(c.gameObject, into);
			}
		}
	}
}

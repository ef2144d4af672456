// Stand-in for the Unity engine: Camera (perspective or orthographic, looking along its +z) and its projections.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Camera : Behaviour {
		static readonly List<Camera> cameras = new List<Camera>();

		float m_FieldOfView = 60f;
		internal bool orthographic;
		internal float orthographicSize = 5f;
		internal float nearClipPlane = 0.3f;

		internal static void Add(Camera c) { cameras.Add(c); }

		internal static void Forget() { cameras.Clear(); }

		// The first enabled camera of a live object, in creation order.
		public static Camera main {
			get {
				foreach (Camera c in cameras) {
					if (c.destroyed || !c.m_Enabled || c.gameObject == null || !c.gameObject.inScene || !c.gameObject.activeInHierarchy) continue;
					return c;
				}
				return null;
			}
		}

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float fov { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

		float HalfHeightAt(float depth) {
			return orthographic ? orthographicSize : depth * (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2f);
		}

		// Camera space: x right, y up, z the distance in front of the camera.
		Vector3 ToCamera(Vector3 world) {
			Transform t = transform;
			return Quaternion.Inverse(t.rotation) * (world - t.position);
		}

		Vector3 FromCamera(Vector3 local) {
			Transform t = transform;
			return t.position + t.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 c = ToCamera(position);
			float h = HalfHeightAt(c.z);
			if (h == 0f) h = 1e-6f;
			return new Vector3(0.5f + c.x / (h * aspect) * 0.5f, 0.5f + c.y / h * 0.5f, c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			float h = HalfHeightAt(position.z);
			return FromCamera(new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		// From the near plane through the screen point (pixels, origin bottom-left).
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 v = new Vector3(position.x / Screen.width, position.y / Screen.height, nearClipPlane);
			Vector3 onNear = ViewportToWorldPoint(v);
			Vector3 dir = orthographic ? transform.forward : onNear - transform.position;
			return new Ray(onNear, dir);
		}
	}
}

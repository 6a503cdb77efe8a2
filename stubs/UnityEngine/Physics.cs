// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Physics: rays and sphere casts against the enabled BoxColliders of the scene.
using System;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Cast(ray, 0f, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, 0f, out hitInfo, maxDistance, layerMask);
		}

		// A sphere swept along the ray: each box is grown by the radius.
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, radius, out hitInfo, maxDistance, layerMask);
		}

		// The nearest box that the ray enters in front of its origin (a box around the origin is not hit).
		static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = maxDistance;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (box == null || !box.enabled || !box.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
				float t;
				if (box.IntersectRay(ray, radius, out t) && t <= best)
				{
					best = t;
					found = true;
					hitInfo.collider = box;
					hitInfo.distance = t;
					hitInfo.point = ray.GetPoint(t);
				}
			}
			return found;
		}

		// World axis-aligned box around a local box of t.
		internal static Bounds LocalToWorld(Transform t, Bounds b)
		{
			Vector3 lo = b.min, hi = b.max;
			Bounds r = new Bounds(t.TransformPoint(lo), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				r.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
			}
			return r;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	// Sized to the object's renderer (local bounds) when added, unless size or center is set first;
	// an object without a renderer gets a unit box.
	public class BoxCollider : Collider
	{
		Vector3 _size;
		Vector3 _center;
		bool _fitted;

		public Vector3 size
		{
			get { Fit(); return _size; }
			set { Fit(); _size = value; }
		}

		public Vector3 center
		{
			get { Fit(); return _center; }
			set { Fit(); _center = value; }
		}

		void Awake()
		{
			Fit();
		}

		void Fit()
		{
			if (_fitted || gameObject == null) return;
			_fitted = true;
			Renderer r = GetComponent<Renderer>();
			if (r != null)
			{
				Bounds b = r.localBounds;
				_size = b.size;
				_center = b.center;
			}
			else
			{
				_size = Vector3.one;
				_center = Vector3.zero;
			}
		}

		public override Bounds bounds { get { return Physics.LocalToWorld(transform, new Bounds(center, size)); } }

		// Distance along the ray to where it enters the box grown by radius.
		internal bool IntersectRay(Ray ray, float radius, out float distance)
		{
			distance = 0f;
			// A box flattened by a zero scale cannot be hit.
			Vector3 s = transform.lossyScale;
			if (s.x == 0f || s.y == 0f || s.z == 0f)
			{
				return false;
			}
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 e = transform.InverseTransformPoint(ray.GetPoint(1f));
			Vector3 grow = Vector3.zero;
			if (radius > 0f)
			{
				// The radius in local units along each axis.
				for (int i = 0; i < 3; i++)
				{
					Vector3 axis = Vector3.zero;
					axis[i] = 1f;
					float len = (transform.TransformPoint(axis) - transform.TransformPoint(Vector3.zero)).magnitude;
					grow[i] = radius / len;
				}
			}
			Vector3 half = Vector3.Scale(size, new Vector3(0.5f, 0.5f, 0.5f));
			half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)) + grow;
			float tMin, tMax;
			if (!Bounds.Slab(o, e - o, center - half, center + half, out tMin, out tMax) || tMin < 0f)
			{
				return false;
			}
			distance = tMin;
			return true;
		}
	}
}

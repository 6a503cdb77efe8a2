// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Geometry: Rect, RectOffset, Bounds, Ray, Plane, RaycastHit, LayerMask, AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return x; } set { width += x - value; x = value; } }
		public float yMin { get { return y; } set { height += y - value; y = value; } }
		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } set { height = value - y; } }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
		public Vector2 position { get { return new Vector2(x, y); } }
		public Vector2 size { get { return new Vector2(width, height); } }

		// The min edges count as inside, the max edges do not.
		public bool Contains(Vector2 p)
		{
			return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		}

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return center + extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			extents = (max - min) * 0.5f;
			center = min + extents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public void Encapsulate(Bounds b)
		{
			Encapsulate(b.min);
			Encapsulate(b.max);
		}

		public void Expand(float amount)
		{
			extents += new Vector3(amount, amount, amount) * 0.5f;
		}

		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}

		public bool IntersectRay(Ray ray)
		{
			float d;
			return IntersectRay(ray, out d);
		}

		// Distance to the entry face; negative when the ray starts inside.
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tMin, tMax;
			bool hit = Slab(ray.origin, ray.direction, min, max, out tMin, out tMax) && tMax >= 0f;
			distance = hit ? tMin : 0f;
			return hit;
		}

		internal static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tMin, out float tMax)
		{
			tMin = float.NegativeInfinity;
			tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float t = t1; t1 = t2; t2 = t;
				}
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			return true;
		}

		public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
	}

	public struct Ray
	{
		Vector3 _origin;
		Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin { get { return _origin; } set { _origin = value; } }
		public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }

		public Vector3 GetPoint(float distance) { return _origin + _direction * distance; }

		public override string ToString() { return "Origin: " + _origin + ", Dir: " + _direction; }
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		// True when the ray meets the plane in front of its origin; enter is the distance along it.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, normal);
			float ndot = -Vector3.Dot(ray.origin, normal) - distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;

		/// <summary>
		/// Unity gives the transform of the hit collider's rigidbody when there is one; this stub
		/// always takes the collider's own transform.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		// Unity's built-in layers and the user layers that the project names.
		static readonly string[] Names = new string[32];

		static LayerMask()
		{
			Names[0] = "Default";
			Names[1] = "TransparentFX";
			Names[2] = "Ignore Raycast";
			Names[4] = "Water";
			Names[5] = "UI";
			Names[8] = "Menu";
		}

		int _mask;

		public int value { get { return _mask; } set { _mask = value; } }

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(Names, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}

		public static implicit operator int(LayerMask mask) { return mask._mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { _mask = mask }; }
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	// Evaluates by straight lines between the keys, clamped to the first and last key.
	public class AnimationCurve
	{
		List<Keyframe> _keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set
			{
				_keys = new List<Keyframe>(value ?? new Keyframe[0]);
				_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			if (_keys.Count == 0) return 0f;
			if (time <= _keys[0].time) return _keys[0].value;
			for (int i = 1; i < _keys.Count; i++)
			{
				Keyframe a = _keys[i - 1], b = _keys[i];
				if (time <= b.time)
				{
					// Between two keys the value moves in a straight line; Unity blends along each
					// key's tangents instead, so only the values at the keys themselves and beyond
					// the first and last key agree with Unity.
					return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
				}
			}
			return _keys[_keys.Count - 1].value;
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Transform: the hierarchy and the local and world position, rotation and scale (parent chain of TRS).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		// By index, like Unity, so that reparenting while enumerating does not throw.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
			{
				yield return children[i];
			}
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, _parent))
			{
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool was = go.activeInHierarchy;
			if ((object)_parent != null)
			{
				_parent.children.Remove(this);
			}
			_parent = newParent;
			if ((object)newParent != null)
			{
				newParent.children.Add(this);
				if (newParent.go.isAsset)
				{
					EngineHost.MakeAsset(go);
				}
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 s = (object)newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(Div(worldScale.x, s.x), Div(worldScale.y, s.y), Div(worldScale.z, s.z));
			}
			// Only a change in active state reaches the engine host here; a reparenting that keeps
			// the object active, or keeps it inactive, sends no message at all, whereas Unity
			// sends OnTransformParentChanged on every reparenting.
			bool now = go.activeInHierarchy;
			if (was && !now)
			{
				EngineHost.Deactivate(go);
			}
			else if (!was && now)
			{
				EngineHost.Activate(go);
			}
		}

		// Hangs this transform under parent as it is, without messages (for copies being built).
		internal void Attach(Transform parent)
		{
			_parent = parent;
			if ((object)parent != null)
			{
				parent.children.Add(this);
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		// A direct child by name, or a path "a/b" below this one.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public Vector3 position
		{
			get { return (object)_parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)_parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Component-wise product up the parent chain, ignoring rotation: a child turned 90
			// degrees about z under a parent scaled (2, 1, 1) gives (2, 1, 1) here, where Unity's
			// lossyScale gives about (1, 2, 1).
			get { return (object)_parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return (object)_parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)_parent != null)
			{
				p = _parent.InverseTransformPoint(p);
			}
			Vector3 q = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void Rotate(float x, float y, float z)
		{
			localRotation = localRotation * Quaternion.Euler(x, y, z);
		}
	}
}

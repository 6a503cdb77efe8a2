// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Camera: the projection math between screen, viewport and world (orthographic and perspective).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0, 0, 1, 1);

		Matrix4x4 _projection;
		bool _customProjection;

		// Enabled cameras on active objects, lowest depth first.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cams = new List<Camera>();
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (c != null && c.enabled && c.gameObject.activeInHierarchy) cams.Add(c);
				}
				return cams.OrderBy(c => c.depth).ToArray();
			}
		}

		// The first enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] cams = allCameras;
				foreach (Camera c in cams)
				{
					if (c.gameObject.tag == "MainCamera") return c;
				}
				return cams.Length > 0 ? cams[0] : null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = Screen.width, h = Screen.height;
				float x0 = Mathf.Clamp01(rect.x) * w, y0 = Mathf.Clamp01(rect.y) * h;
				float x1 = Mathf.Clamp01(rect.xMax) * w, y1 = Mathf.Clamp01(rect.yMax) * h;
				return new Rect(x0, y0, x1 - x0, y1 - y0);
			}
		}

		// Width over height of the pixel rect.
		public float aspect
		{
			get
			{
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		// Unity's projection from the camera's settings unless a custom one is set.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (_customProjection) return _projection;
				Matrix4x4 m = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					m[0, 0] = 1f / (orthographicSize * aspect);
					m[1, 1] = 1f / orthographicSize;
					m[2, 2] = -2f / (f - n);
					m[2, 3] = -(f + n) / (f - n);
					m[3, 3] = 1f;
				}
				else
				{
					float cot = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
					m[0, 0] = cot / aspect;
					m[1, 1] = cot;
					m[2, 2] = -(f + n) / (f - n);
					m[2, 3] = -2f * f * n / (f - n);
					m[3, 2] = -1f;
				}
				return m;
			}
			set
			{
				_projection = value;
				_customProjection = true;
			}
		}

		public void ResetProjectionMatrix()
		{
			_customProjection = false;
		}

		// Camera space looks down -z, as in Unity.
		Matrix4x4 CameraToWorld
		{
			get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1)); }
		}

		// z of the result is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 view = CameraToWorld.inverse.MultiplyPoint3x4(p);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			if (clip.w == 0f) return new Vector3(0.5f, 0.5f, -view.z);
			return new Vector3((clip.x / clip.w + 1f) / 2f, (clip.y / clip.w + 1f) / 2f, -view.z);
		}

		// The point at distance v.z in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float x = v.x * 2f - 1f, y = v.y * 2f - 1f;
			Vector3 near = Unproject(inv, new Vector4(x, y, -1f, 1f));
			Vector3 far = Unproject(inv, new Vector4(x, y, 1f, 1f));
			float t = far.z != near.z ? (-v.z - near.z) / (far.z - near.z) : 0f;
			return CameraToWorld.MultiplyPoint3x4(near + (far - near) * t);
		}

		static Vector3 Unproject(Matrix4x4 inv, Vector4 ndc)
		{
			Vector4 h = inv * ndc;
			return new Vector3(h.x / h.w, h.y / h.w, h.z / h.w);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			Rect p = pixelRect;
			return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(s));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}

		// From the near plane towards the far plane.
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(origin, ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane)) - origin);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			return ViewportPointToRay(ScreenToViewportPoint(s));
		}
	}
}

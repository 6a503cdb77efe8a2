using UnityEngine;

/// <summary>
/// Base of the modal popups. The caller places the popup away from the menus; TweenIn scales it in
/// under a camera of its own that draws over the menus, and ShowBlockers covers the menu camera's
/// view with a collider so that taps do not reach the menu underneath. A tap on one of the popup's
/// colliders goes to HitTransform; Hide removes the popup, its camera and the blockers.
/// </summary>
public class Popup : MonoBehaviour
{
	private const float TweenTime = 0.25f;
	private const float CameraDistance = 10f;

	public AudioClip SndClick;

	private Camera _camera;
	private bool _ownCamera;
	private GameObject _blocker;
	private bool _hidden;
	private int _shownFrame = -1;

	public void TweenIn()
	{
		SetupCamera();
		// The release that led to the popup (in this frame) is not a tap on it.
		_shownFrame = Time.frameCount;

		Vector3 shownScale = transform.localScale;
		transform.localScale = Vector3.zero;
		GoTweenConfig config = new GoTweenConfig().scale(shownScale);
		config.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
		Go.to(transform, TweenTime, config);
	}

	public void ShowBlockers()
	{
		MenuCamera menuCamera = MenuManager.Instance.Camera;
		if (menuCamera == null || _blocker != null)
		{
			return;
		}

		// Just past the menu camera's near plane, so its rays hit the blocker before any button.
		Camera cam = menuCamera.Camera;
		_blocker = new GameObject("Popup Blocker");
		_blocker.layer = LayerMask.NameToLayer("Menu");
		_blocker.transform.position = cam.transform.position + cam.transform.rotation * Vector3.forward * (cam.nearClipPlane + 0.01f);
		_blocker.transform.rotation = cam.transform.rotation;
		BoxCollider box = _blocker.AddComponent<BoxCollider>();
		box.size = new Vector3(2f * cam.orthographicSize * cam.aspect, 2f * cam.orthographicSize, 0.01f);
	}

	public void Hide()
	{
		if (_hidden)
		{
			return;
		}
		_hidden = true;

		if (_blocker != null)
		{
			Destroy(_blocker);
		}
		if (_ownCamera && _camera != null)
		{
			Destroy(_camera.gameObject);
		}
		Go.killAllTweensWithTarget(transform);
		Destroy(gameObject);
	}

	public virtual void HitTransform(Transform pTransform)
	{
		EVDAFEN.Audio.Play("BtnClick", SndClick);
	}

	private void SetupCamera()
	{
		if (_camera != null)
		{
			return;
		}

		_camera = GetComponentInChildren<Camera>();
		if (_camera == null)
		{
			MenuCamera menuCamera = MenuManager.Instance.Camera;
			_camera = new GameObject(name + " Camera").AddComponent<Camera>();
			_camera.orthographic = true;
			_camera.orthographicSize = menuCamera != null ? menuCamera.Camera.orthographicSize : 1f;
			_camera.depth = menuCamera != null ? menuCamera.Camera.depth + 20f : 20f;
			_camera.clearFlags = CameraClearFlags.Depth;
			_camera.cullingMask = 1 << gameObject.layer;
			_camera.transform.position = transform.position + Vector3.back * CameraDistance;
			_ownCamera = true;
		}
	}

	private void Update()
	{
		if (_hidden || _camera == null || Time.frameCount == _shownFrame || !Input.GetMouseButtonUp(0))
		{
			return;
		}

		RaycastHit hit;
		if (Physics.Raycast(_camera.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity, _camera.cullingMask))
		{
			for (Transform t = hit.transform; t != null; t = t.parent)
			{
				if (t == transform)
				{
					HitTransform(hit.transform);
					return;
				}
			}
		}
	}
}

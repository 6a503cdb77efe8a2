/*
 * Wraps the menu Camera, caching it and its aspect ratio. Before each cull it compares the aspect
 * with the last seen value, and on a change it rebuilds the world-space bounds and raises
 * onAspectChanged, which menus and hint bars subscribe to. Screen size and screen corners in world
 * space come from ScreenToWorldPoint.
 */
using System;
using UnityEngine;

public class MenuCamera : MonoBehaviour {

	public System.Action onAspectChanged;

	private Camera _camera;
	private float _lastAspect;
	private Bounds _bounds = new Bounds(Vector3.zero,Vector3.zero);

	public Camera Camera
	{
		get
		{
			if (_camera == null && GetComponent<Camera>() != null)
			{
				_camera = GetComponent<Camera>();
				_lastAspect = _camera.aspect;
			}
			
			return _camera;
		}
	}

	public Bounds Bounds
	{
		get
		{
			// If size not set
			if (_bounds.size == Vector3.zero)
			{
				UpdateBounds();
			}
			return _bounds;
		}
	}

	public Vector2 WorldScreenSize
	{
		get
		{
			Vector3 screenTopLeft = Camera.ScreenToWorldPoint(new Vector3(0, Screen.height));
			Vector3 screenBottomRight = Camera.ScreenToWorldPoint(new Vector3(Screen.width, 0));
			// Width runs from the left to the right edge and height from top to bottom; the result
			// is held in a Vector3 with z 0.
			Vector3 screenSizeInWorldSpace = new Vector2(screenBottomRight.x - screenTopLeft.x, screenTopLeft.y - screenBottomRight.y);
			return screenSizeInWorldSpace;
		}
	}

	public Vector3 WorldLeft
	{
		get
		{
			return Camera.ScreenToWorldPoint(new Vector3(0,0));
		}
	}
	
	public Vector3 WorldRight
	{
		get
		{
			return Camera.ScreenToWorldPoint(new Vector3(Screen.width,0));
		}
	}
	
	public Vector3 WorldTop
	{
		get
		{
			return Camera.ScreenToWorldPoint(new Vector3(0,Screen.height));
		}
	}

	public Vector3 WorldBottom
	{
		get
		{
			// Same bottom-left screen corner as WorldLeft.
			return Camera.ScreenToWorldPoint(new Vector3(0,0));
		}
	}
	
	private void OnPreCull () {
		if (_lastAspect != Camera.aspect)
		{
			_lastAspect = Camera.aspect;
			UpdateBounds();
			
			if (onAspectChanged != null)
			{
				onAspectChanged();
			}
		}
	}

	private void UpdateBounds()
	{
		// The bounds are centred on this object's position, with a fixed depth of 100.
		_bounds = new Bounds(transform.position,new Vector3(WorldScreenSize.x, WorldScreenSize.y, 100));
	}
}

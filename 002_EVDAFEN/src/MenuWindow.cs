/*
 * Makes a rectangular area of the menu scroll by dragging. It creates its own orthographic camera,
 * clipped by a scissor rectangle to the area given by Size and Offset, and moves this transform,
 * which carries the content. UpdateSize derives the visible rectangle and RecalculateDragRectangle
 * derives the content rectangle from child renderer bounds. An axis scrolls only when the content
 * is larger than the view on that axis. LateUpdate turns drags into a decaying velocity, halves
 * motion past the edges and springs back into range after release. SetScrollPosition jumps
 * directly to a clamped position.
 */
using UnityEngine;
using Quaravel.Localisation;

public class MenuWindow : MonoBehaviour
{
    /// <summary>
    /// Idle means no press is handled. PreDragging means a press started inside the viewport but
    /// has not moved far enough yet. Dragging means it has moved past the threshold.
    /// </summary>
    private enum Mode
    {
        Idle = 0,
        PreDragging,
        Dragging
    };
	
	/// <summary>
	/// Size and Offset are in pixels. UpdateSize converts them to world units by multiplying by 2 /
	/// PixelHeight.
	/// </summary>
	public Vector2 Size;
	public Vector2 Offset;
	
	/// <summary>
	/// Values from the last recalculation, compared each frame so UpdateSize(false) only does work
	/// on a change.
	/// </summary>
	private Vector2 _oldSize = new Vector2();
	private Vector2 _oldOffset = new Vector2();
	private Vector2 _oldScreenSize = new Vector2();
	private Vector3 _startPosition;
	private Camera _camera;
	private Mode _mode = Mode.Idle;
		
	private bool _enableScrolling = false;
	
	/// <summary>
	/// World offset from the parent to this window, captured in Awake. _camParent holds the parent
	/// position minus this offset, so a moving parent can be detected.
	/// </summary>
	private Vector3 _camParentOffset = Vector3.zero;
	private Vector2 _camParent = Vector2.zero;
	

	/// <summary>
	/// Visible area: x,y are its far corner and width,height its world size, both set in
	/// UpdateSize.
	/// </summary>
	private Rect _cameraRectangle;
	/// <summary>
	/// Content area from renderer bounds: x,y are the top-right corner relative to this transform,
	/// and width,height are the full size.
	/// </summary>
	private Rect _dragRectangle;
    /// <summary>
    /// Added to the content bounds' size, so half of it lies on each side.
    /// </summary>
    private float _padding = 0.15f;
    private Vector3 _dragPosition = Vector3.zero;
    /// <summary>
    /// Shifts a position into the coordinates the clamp bounds use, set from the content
    /// rectangle's left edge and top.
    /// </summary>
    private Vector3 _dragOffset = Vector3.zero;
    private Vector3 _dragMousePositionStart;
	
	private Vector3 _lastMousePosition;
	private float _dragLastTime;
	/// <summary>
	/// Scroll velocity in world units per second. It is the only thing that moves the content
	/// during a drag.
	/// </summary>
	private Vector3 _speed;
	
	void Awake()
	{
		_startPosition = transform.localPosition;
		
		_camParentOffset = transform.position - transform.parent.position;
	}
	
	void Start()
	{
		SetupCamera();
	}
	
	private void SetupCamera()
	{
		// The camera is built once. Its near plane of -5 and far plane of 5 bracket the window,
		// depth 10 orders it after lower-depth cameras, and depth-only clearing lets it overlay
		// the menu. It stays inactive until OnEnable.
		if (_camera == null)
		{
			_camera = new GameObject("Dragger Viewport Camera").AddComponent<Camera>();
            _camera.orthographic = true;
            _camera.orthographicSize = 1.0f;
			_camera.farClipPlane = 5;
			_camera.nearClipPlane = -5;
			_camera.depth = 10;
			_camera.cullingMask = (int)MenuManager.Instance.MenuSettings.MenuLayers;
            _camera.clearFlags = CameraClearFlags.Depth;
			
			if (transform.parent != null)
			{
                _camera.transform.position = transform.position + new Vector3(0f, 0f, -1f);
			}
			
			_camera.gameObject.SetActive(false);
		}
		
		// Each call realigns the camera's x and y with the menu camera while keeping its own z.
		_camera.transform.position = new Vector3(MenuManager.Instance.Camera.transform.position.x, MenuManager.Instance.Camera.transform.position.y, _camera.transform.position.z);
	}
	
	public void SetScale(float s)
	{
		// Only forces a size recalculation, and only once the camera exists.
		if (_camera != null)
		{
			UpdateSize(true);
		}
	}
	
	void OnEnable()
	{
		transform.localPosition = new Vector3(_startPosition.x,_startPosition.y,21f);
		
		SetupCamera();
		
		_camera.gameObject.SetActive(true);
		
		_oldSize = Size;
		_oldOffset = Offset;
		
		_dragPosition = transform.localPosition;
        _dragOffset = Vector3.zero;
		
		UpdateSize(true);
		
		RecalculateDragRectangle();
		
		// Scrolling stays off until a real drag begins, so the window rests at its start position.
		_enableScrolling = false;
	}
	
	void OnDisable()
	{
		if (_camera != null)
		{
			_camera.gameObject.SetActive(false);
		}
	}
	
	void LateUpdate()
	{
		if (_camera == null)
		{
			return;
		}
		
		UpdateSize(false);
		
		if (Input.GetMouseButton(0))
		{
			if (_mode == Mode.Idle)
			{
				// The press counts as a drag start only if it falls inside this camera's viewport
				// ([0,1] on both axes) and its ray hits no Menu-layer collider, so pressing a
				// button does not start a drag.
				Vector3 pos = _camera.ScreenToViewportPoint(Input.mousePosition);
				
				Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
				
				bool hit2 = Physics.Raycast(ray, 1000f, 1 << LayerMask.NameToLayer("Menu"));
				
				if(!hit2 && pos.x >= 0 && pos.x <= 1 && pos.y >= 0 && pos.y <= 1)
				{
					_lastMousePosition = _dragMousePositionStart = Input.mousePosition;
					RecalculateDragRectangle();
					
					_mode = Mode.PreDragging;
				}
				else
				{
					_mode = Mode.Idle;
				}
			}
			
			// Converts the pixel delta to world units, where half the screen height equals 1. For
			// example, a 54 px move on a 1080 px screen gives 0.1.
			Vector3 motion = (Input.mousePosition-_lastMousePosition)/(Screen.height/2);
			
			_lastMousePosition = Input.mousePosition;

            // The threshold is 1.5% of the screen height, so about 16 px on a 1080 px screen.
            if (_mode == Mode.PreDragging && Vector3.Distance(_lastMousePosition, _dragMousePositionStart) > Screen.height * 0.015f)
            {
                _mode = Mode.Dragging;
                _enableScrolling = true;
            }
			
			if (_mode == Mode.Dragging)
			{
				// Rubber-band effect: past an edge, the drag contributes only half its motion.
				if (NeedsClampX(_dragPosition))
				{
					motion.x *= 0.5f;
				}
				if (NeedsClampY(_dragPosition))
				{
					motion.y *= 0.5f;
				}
				
				// Real time is used here, and the positive check avoids dividing by zero when two
				// samples share a timestamp.
				float deltaTime = Time.realtimeSinceStartup-_dragLastTime;
				if (deltaTime > 0)
				{
					// Averages the old velocity with this frame's velocity. Position changes only
					// through _speed, applied further down.
					_speed = (_speed + motion/deltaTime)*0.5f;
				}
				
				_dragLastTime = Time.realtimeSinceStartup;
			}
		}
		else
		{
			_mode = Mode.Idle;
		}
		
		if (_mode == Mode.Idle)
		{
			// Spring back: the velocity is 7 times the distance outside the range. For example,
			// 0.2 units past the edge gives 1.4 units per second back toward it.
			if (NeedsClampX(_dragPosition))
			{
				float strength = 7f;
				
				Vector3 clampDelta = GetClampedDragPosition(_dragPosition) - _dragPosition;

				_speed.x = strength*clampDelta.x;
			}
			if (NeedsClampY(_dragPosition))
			{
				float strength = 7f;
				
				_speed.y = strength*(GetClampedDragPosition(_dragPosition)-_dragPosition).y;
			}
		}
		
		// When the parent moves, the view is recomputed and inertia is stopped so the content does
		// not keep drifting.
		Vector3 temp = transform.parent.position-_camParentOffset;
		
		if ((Vector2)temp != _camParent)
		{	
			_camParent = temp;
			
			UpdateSize(true);
			
			_enableScrolling = false;
		}
		
		if (_enableScrolling)
		{
			if (_speed.magnitude > 0.01f)
			{
				// Exponential decay. At 60 fps the factor is about 1 - 0.037 per frame, and the
				// Min cap keeps the factor from going negative on long frames. Below 0.01 the
				// velocity is snapped to zero.
				_speed *= 1f-Mathf.Min(2.2f*Time.deltaTime,1f);
			}
			else
			{
				_speed = Vector3.zero;
			}
			
			_dragPosition += _speed*Time.deltaTime;
			// An axis that fits in the view is pinned to the current position instead of drifting.
			if (!NeedScrollX())
			{
				_dragPosition.x = transform.localPosition.x;
			}
			if (!NeedScrollY())
			{
				_dragPosition.y = transform.localPosition.y;
			}
			
			transform.localPosition = new Vector3(_dragPosition.x, _dragPosition.y, transform.position.z);
		}
	}
	
	/// <summary>
	/// Works in offset coordinates. On a scrolling axis, x is kept at most minPos and at least
	/// maxPos, and y is kept between the camera rectangle's y and y plus content height minus view
	/// height. A non-scrolling axis takes the current local position. The offset is removed before
	/// returning.
	/// </summary>
	Vector3 GetClampedDragPosition(Vector3 dragPos)
	{
        dragPos += _dragOffset;
        if (NeedScrollX())
		{
			float minPos = _cameraRectangle.x - _cameraRectangle.width;
			float maxPos = (-_cameraRectangle.x) + (_cameraRectangle.width - _dragRectangle.width);
			
			if (dragPos.x > minPos)
			{
				dragPos.x = minPos;
			}
			if (dragPos.x < maxPos)
			{
				dragPos.x = maxPos;
			}
		}
		else
		{
			dragPos.x = transform.localPosition.x + _dragOffset.x;
		}
		
		if (NeedScrollY())
		{
			if (dragPos.y < _cameraRectangle.y)
			{
				dragPos.y = _cameraRectangle.y;
			}
			if (dragPos.y > (_cameraRectangle.y + _dragRectangle.height - _cameraRectangle.height))
			{
				dragPos.y = _cameraRectangle.y + _dragRectangle.height - _cameraRectangle.height;
			}
		}
		else
		{
			dragPos.y = transform.localPosition.y + _dragOffset.y;
		}

        return dragPos - _dragOffset;
			
	}
	
	/// <summary>
	/// Uses the same bounds as GetClampedDragPosition and is true when x lies outside them. It is
	/// always false when the content fits horizontally.
	/// </summary>
	public bool NeedsClampX(Vector3 dragPos)
	{
		if (NeedScrollX())
		{
            dragPos += _dragOffset;
            float minPos = _cameraRectangle.x - _cameraRectangle.width;
			float maxPos = (-_cameraRectangle.x) + (_cameraRectangle.width - _dragRectangle.width);
			
			return (dragPos.x > minPos || dragPos.x < maxPos);
		}
		return false;
	}
	
	public bool NeedsClampY(Vector3 dragPos)
	{
		if (NeedScrollY())
		{
            dragPos += _dragOffset;
			return (dragPos.y < _cameraRectangle.y || dragPos.y > (_cameraRectangle.y + _dragRectangle.height - _cameraRectangle.height));
		}
		return false;
	}
	
	/// <summary>
	/// Scrolling applies only when the content rectangle is wider than the visible one.
	/// </summary>
	public bool NeedScrollX()
	{
		return _dragRectangle.width > _cameraRectangle.width;
	}
	
	public bool NeedScrollY()
	{
		return _dragRectangle.height > _cameraRectangle.height;
	}
	
	/// <summary>
	/// In the editor during play, draws the visible area in blue and the content area in red.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		if (!Application.isPlaying)
		{
			return;
		}
            
        Gizmos.color = Color.blue;
		
		Vector3 v = new Vector3(_cameraRectangle.width, _cameraRectangle.height, 0f);
		Vector3 pos = new Vector3(_cameraRectangle.x, _cameraRectangle.y, 0f);
			
        Gizmos.DrawWireCube(this._camera.transform.position +  pos - v/2f, v);
			
        Gizmos.color = Color.red;
			
		Vector3 v2 = new Vector3(_dragRectangle.width, _dragRectangle.height, 0f);
		Vector3 pos2 = new Vector3(_dragRectangle.x, _dragRectangle.y, 0f);
			
        Gizmos.DrawWireCube(transform.position +  pos2 - v2/2f, v2);
		
	}
	
	private void RecalculateDragRectangle()
	{
        // The first renderer seeds the bounds, and all child renderers, including that one, are
        // then merged in.
        Renderer renderer = GetComponentInChildren<Renderer>();

        if (renderer == null)
        {
            // An empty content rectangle is never larger than a non-negative view, so neither axis
            // scrolls.
            _dragRectangle = new Rect(0, 0, 0, 0);
            return;
        }
        Bounds bounds = renderer.bounds;
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        foreach(Renderer r in renderers)
        {
            bounds.Encapsulate(r.bounds);

        }

        bounds.Expand(_padding);
		// The bounds' right and top edges relative to this transform become the rectangle's x,y,
		// and the bounds' size becomes its width and height.
		_dragRectangle = new Rect(bounds.center.x + bounds.extents.x - transform.position.x, bounds.center.y + bounds.extents.y - transform.position.y, bounds.size.x, bounds.size.y);
        _dragOffset = new Vector3(_dragRectangle.x - _dragRectangle.width, _dragRectangle.y, 0);
	}
	
	/// <summary>
	/// Maps Offset and Size from pixels to world units as value * 2 / PixelHeight. For example,
	/// with PixelHeight 1080, Size (540, 270) becomes (1, 0.5). The two corners are projected
	/// through the menu camera into viewport space to form the dragger camera's scissor rectangle.
	/// </summary>
	private void UpdateSize(bool forceUpdate)
	{
		if (_camera == null)
		{
			return;
		}
		// Runs when forced or when Size, Offset or the screen size changed since the last run.
		if (forceUpdate || _oldSize != Size || _oldOffset != Offset || _oldScreenSize.x != Screen.width || _oldScreenSize.y != Screen.height)
		{		
			_oldSize = Size;
			_oldOffset = Offset;
			_oldScreenSize = new Vector2(Screen.width, Screen.height);
			_camera.transform.position = new Vector3(MenuManager.Instance.Camera.transform.position.x, MenuManager.Instance.Camera.transform.position.y, _camera.transform.position.z);

            var parentPos = transform.parent.position + _startPosition;
            var currentPos = new Vector3(parentPos.x + Offset.x * 2.0f / MenuManager.Instance.MenuSettings.PixelHeight,
                                         parentPos.y + Offset.y * 2.0f / MenuManager.Instance.MenuSettings.PixelHeight,
                                         parentPos.z);

            var scaledSize = new Vector3(Size.x, Size.y, 0)*2.0f/MenuManager.Instance.MenuSettings.PixelHeight;
            var end = currentPos + scaledSize;

			var first = MenuManager.Instance.Camera.Camera.WorldToViewportPoint(currentPos);
			var last = MenuManager.Instance.Camera.Camera.WorldToViewportPoint(end);

            ScissorRectangle.SetScissorRectangle(_camera, new Rect(first.x,
                                                                   first.y,
                                                                   last.x - first.x,
                                                                   last.y - first.y));

            // The far corner goes in x,y and the world size in width and height, which the clamp
            // and scroll checks rely on.
            _cameraRectangle = new Rect(end.x, end.y, end.x - currentPos.x, end.y - currentPos.y);
		}
	}
	
	public Vector2 ScrollPosition
	{
		get
		{
			return (Vector2)transform.localPosition;
		}
	}
	
	public void SetScrollX(float pX)
	{
		SetScrollPosition(new Vector2(pX, ScrollPosition.y));
	}
	
	public void SetScrollY(float pY)
	{
		SetScrollPosition(new Vector2(ScrollPosition.x, pY));
	}
	
	public void SetScrollPosition(Vector2 pPosition)
	{
		// Content bounds are recomputed first, since children may have changed, then the target is
		// clamped.
		RecalculateDragRectangle();
		Vector3 gotTo = GetClampedDragPosition(pPosition);
		// Stores the clamped target in _dragPosition so later inertia in LateUpdate continues from
		// the new position.
		_dragPosition = gotTo;
		
		transform.localPosition = new Vector3(gotTo.x, gotTo.y, transform.position.z);
	}
}

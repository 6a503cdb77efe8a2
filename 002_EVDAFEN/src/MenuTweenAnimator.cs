/*
 * Animates a menu element in and out with Go tweens. Awake records the original local position and
 * scale. Setup must then run before any transition: it derives the target, start and end states
 * from that original state, the camera aspect and MenuManager settings, and refills two reusable
 * tween configs. TransitionIn and TransitionOut replace the current tween with a new one built
 * from those configs, while Show and Hide kill the tweens and snap to the target or start state.
 * Off-target positions are found by casting a ray from the target to the camera bounds and adding
 * the element's own size.
 */
using UnityEngine;

public class MenuTweenAnimator : MenuAnimator
{
	//Properties
	public bool ScaleWithAspect;
	
	private Vector3 _orgPosition;
	private Vector3 _startPosition, _targetPosition, _endPosition, _orgScale, _startScale, _targetScale, _endScale;

	private GoTweenConfig _tweenInCfg, _tweenOutCfg;
	private float _tweenInSpeed, _tweenOutSpeed;

	public MenuSettings.TweenType InTween;
	public MenuSettings.TweenType OutTween;

	private GoTween _tween;

	public Vector3 OrgScale
	{ get { return _orgScale; } }

	//Functions
	void Awake()
	{
		_orgPosition = transform.localPosition;
		_orgScale = transform.localScale;
		_tweenInCfg = new GoTweenConfig();
		_tweenOutCfg = new GoTweenConfig();
	}
	
	public override void Setup(float inTime, float inDelay, float outTime, float outDelay)
	{
		// Ratio of the actual to the wanted aspect. For example, a 4:3 camera (1.333) with a
		// wanted 16:9 (1.778) gives 0.75, so with ScaleWithAspect all three scales shrink to 75%.
		float aspect = MenuManager.Instance.Camera.Camera.aspect / MenuManager.Instance.MenuSettings.WantedAspectRatio;

		//Target values
		_targetScale = OrgScale;
		_startScale = OrgScale * MenuManager.Instance.MenuSettings.StartScale;
		_endScale = OrgScale * MenuManager.Instance.MenuSettings.EndScale;

		if(ScaleWithAspect && aspect < 1f)
		{
			_targetScale *= aspect;
			_startScale *= aspect;
			_endScale *= aspect;
		}

		// x is scaled by aspect even without ScaleWithAspect. This must be set before
		// GetTweenPosition, which reads _targetPosition.
		_targetPosition = new Vector3(_orgPosition.x*aspect, _orgPosition.y, _orgPosition.z);
		
		MenuSettings.TweenType tweenInType = MenuManager.Instance.MenuSettings.InTweenType;
		// A per-object None means the global setting from MenuSettings applies.
		if(InTween != MenuSettings.TweenType.None) tweenInType = InTween;
		_startPosition = GetTweenPosition(tweenInType);
		
		MenuSettings.TweenType tweenOutType = MenuManager.Instance.MenuSettings.OutTweenType;
		if(OutTween != MenuSettings.TweenType.None) tweenOutType = OutTween;
		_endPosition = GetTweenPosition(tweenOutType);
		
		//If we already have tweens on this object, then we don't wan to move it into position
		if(Go.tweensWithTarget(transform, false).Count == 0)
		{
			// Snapping happens only when no tween is running, so calling Setup again mid-animation
			// does not make the element jump.
			transform.localPosition = _targetPosition;
			transform.localScale = _targetScale;
		}
		
		//TWEEN IN CONFIG
		_tweenInCfg.clearProperties();
		// Time-scale independent, so menus still animate when game time is slowed or stopped.
		_tweenInCfg.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
		_tweenInCfg.easeType = MenuManager.Instance.MenuSettings.InEaseType;
		_tweenInCfg.localPosition(_targetPosition);
		_tweenInCfg.scale(_targetScale);
		_tweenInCfg.setDelay(inDelay);
		_tweenInSpeed = inTime;
		
		//TWEEN OUT CONFIG
		_tweenOutCfg.clearProperties();
		_tweenOutCfg.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
		_tweenOutCfg.easeType = MenuManager.Instance.MenuSettings.OutEaseType;
		_tweenOutCfg.localPosition(_endPosition);
		_tweenOutCfg.scale(_endScale);
		_tweenOutCfg.setDelay(outDelay);	
		_tweenOutSpeed = outTime;
	}
	
	//Tween functions
	public override void StopTransitions()
	{
		Go.killAllTweensWithTarget(transform);
    }
	
	public override void TransitionIn()
	{
		// Removes the previous tween so an in and an out tween never drive the same transform at
		// once.
		if(_tween != null)
			Go.removeTween(_tween);

		_tween = new GoTween(transform, _tweenInSpeed, _tweenInCfg);
		Go.addTween(_tween);
	}
	
	public override void Show()
	{
		StopTransitions();
	
		transform.localPosition = _targetPosition;
		transform.localScale = _targetScale;
    }
	
	public override void TransitionOut()
    {
		if(_tween != null)
			Go.removeTween(_tween);

		_tween = new GoTween(transform, _tweenOutSpeed, _tweenOutCfg);
		Go.addTween(_tween);
    }
	
	public override void Hide()
	{
		StopTransitions();
		
		transform.localPosition = _startPosition;
		transform.localScale = _startScale;
    }
	
	//Functions
	//Get the aggregate size of all objects
	public Bounds GetBounds()
	{
		// A zero-size bounds marks "empty", so the first renderer seeds the result and the origin
		// is left out. With no renderers, zero bounds at the origin are returned.
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);		
		foreach(Renderer r in GetComponentsInChildren<Renderer>())
		{
			if(b.size == Vector3.zero)
				b = r.bounds;
			else
				b.Encapsulate(r.bounds);
		}
		
		return b;
	}
	
	private Vector3 GetTweenPosition(MenuSettings.TweenType t)
	{
		Vector3 tweenDir = Vector3.zero;
		
		//This is a temporary target position for use when we're using targeted in/out transitions
		Vector3 tweenTarget = _targetPosition;
		// Stands in for a zero target so that the Cubic and Circular directions, which derive from
		// it, are not zero.
		if(tweenTarget == Vector3.zero) tweenTarget = Vector3.up;
		
		switch(t)
		{
			case MenuSettings.TweenType.Left:
				// The offset is added to the target, so Left puts the off-target point on the
				// right and the element travels left toward it or away from it.
				tweenDir = Vector3.right;
				break;
			case MenuSettings.TweenType.Right:
				tweenDir = Vector3.left;
				break;
			case MenuSettings.TweenType.Up:
				tweenDir = Vector3.down;
				break;
			case MenuSettings.TweenType.Down:
				tweenDir = Vector3.up;
				break;
			case MenuSettings.TweenType.UpLeft:
				tweenDir = new Vector3(0.5f, -0.5f, 0f);
				break;
			case MenuSettings.TweenType.UpRight:
				tweenDir = new Vector3(-0.5f, -0.5f, 0f);
				break;
			case MenuSettings.TweenType.DownLeft:
				tweenDir = new Vector3(0.5f, 0.5f, 0f);
				break;
			case MenuSettings.TweenType.DownRight:
				tweenDir = new Vector3(-0.5f, 0.5f, 0f);
				break;
			//CubicIn and Out moves the sub menu along shortest axis
			case MenuSettings.TweenType.CubicIn:
				tweenDir = new Vector3(Mathf.Round(tweenTarget.normalized.x), Mathf.Round(tweenTarget.y), 0);
				break;
			case MenuSettings.TweenType.CubicOut:
				tweenDir = new Vector3(Mathf.Round(-(tweenTarget.x)), Mathf.Round(-tweenTarget.y), 0);
				break;
			//CircularIn and Out moves the sub menu on a 45/-45 degree axis
			case MenuSettings.TweenType.CircularIn:
				tweenDir = tweenTarget.normalized;
				break;
			case MenuSettings.TweenType.CircularOut:
				tweenDir = -tweenTarget.normalized;
				break;
			case MenuSettings.TweenType.Vertical:
				
				if(_targetPosition.y <= 0)
					tweenDir = Vector3.down;
				else tweenDir = Vector3.up;
				
				break;
		}
		
		//Get distance to edge for direction
		float distance = 0f;
		
		// For None, tweenDir stays zero, so the returned position equals the target.
		if(t != MenuSettings.TweenType.None)
			MenuManager.Instance.Camera.Bounds.IntersectRay(new Ray(_targetPosition, tweenDir), out distance);
		
		Bounds loadedButtonBounds = GetBounds();
		
		//Set our sub menu start and end positions
		Vector3 tweenPosition = _targetPosition;
		// Projection, onto the tween direction, of the target's offset from the element's bounds
		// centre.
		float startDistance = Vector3.Dot(_targetPosition - loadedButtonBounds.center, tweenDir);
		
		//Setup a bounds in direction of tween
		Bounds tweenBounds = loadedButtonBounds;

		//Setup our start and end positions depending on the size of our object
		float distToEdge = Mathf.Max(tweenBounds.extents.x, tweenBounds.extents.y) + Mathf.Abs(distance) + startDistance;
		// For example, a right direction with extents (0.5, 0.2), a ray distance of 2 and a
		// startDistance of 0 gives 2.5, so the position is target + (2.5, 0, 0).
		tweenPosition += (tweenDir * distToEdge);
		
		return tweenPosition;
	}
}

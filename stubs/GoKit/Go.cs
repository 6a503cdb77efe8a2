// Stand-in for GoKit (the Go tween library): tweens really move position, localPosition and scale
// over their duration, eased by GoTweenUtils, on scaled or unscaled time per GoUpdateType, with
// delay and onComplete. The Go* enums and IGenericProperty are the project's own (001).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animates only position, localPosition and scale, each toward an absolute end value. It offers
/// none of GoKit's other tweened properties, and it has no iterations, loop types, chains or flows.
/// </summary>
public static class Go
{
	static List<AbstractGoTween> _tweens = new List<AbstractGoTween>();
	static GoRunner _runner;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (_runner == null)
		{
			// A new runner (first use, or after the old one was destroyed) starts with no tweens.
			_tweens.Clear();
			GameObject go = new GameObject("GoKit");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<GoRunner>();
		}
		if (!_tweens.Contains(tween))
		{
			tween.state = GoTweenState.Running;
			_tweens.Add(tween);
		}
	}

	public static bool removeTween(AbstractGoTween tween)
	{
		if (tween == null)
		{
			return false;
		}
		tween.state = GoTweenState.Destroyed;
		return _tweens.Remove(tween);
	}

	/// <summary>
	/// traverseCollections is ignored here, so only tweens in the top-level list are searched. In
	/// GoKit, passing true also searches inside tween chains and flows.
	/// </summary>
	public static List<GoTween> tweensWithTarget(object target, bool traverseCollections)
	{
		List<GoTween> found = new List<GoTween>();
		foreach (AbstractGoTween tween in _tweens)
		{
			GoTween goTween = tween as GoTween;
			if (goTween != null && goTween.target == target)
			{
				found.Add(goTween);
			}
		}
		return found;
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (GoTween tween in tweensWithTarget(target, true))
		{
			removeTween(tween);
		}
	}

	internal static void Tick(GoUpdateType updateType, float deltaTime)
	{
		foreach (AbstractGoTween tween in _tweens.ToArray())
		{
			if (tween.updateType == updateType && _tweens.Contains(tween) && tween.update(deltaTime))
			{
				_tweens.Remove(tween);
			}
		}
	}
}

public class GoRunner : MonoBehaviour
{
	float _lastRealTime = -1f;

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float realDelta = _lastRealTime < 0f ? 0f : now - _lastRealTime;
		_lastRealTime = now;
		Go.Tick(GoUpdateType.Update, Time.deltaTime);
		Go.Tick(GoUpdateType.TimeScaleIndependentUpdate, realDelta);
	}

	void LateUpdate()
	{
		Go.Tick(GoUpdateType.LateUpdate, Time.deltaTime);
	}

	void FixedUpdate()
	{
		Go.Tick(GoUpdateType.FixedUpdate, Time.fixedDeltaTime);
	}
}

public abstract class AbstractGoTween
{
	public GoTweenState state { get; internal set; }
	public float duration { get; protected set; }
	public float delay { get; protected set; }
	public GoUpdateType updateType { get; protected set; }
	public GoEaseType easeType { get; protected set; }
	protected Action<AbstractGoTween> _onComplete;

	// Advances the tween; true once it has finished.
	public abstract bool update(float deltaTime);
}

public class GoTween : AbstractGoTween
{
	public object target { get; private set; }

	List<GoTweenConfig.TweenProperty> _properties;
	Vector3[] _startValues;
	float _delayLeft;
	float _elapsed;
	bool _started;
	Func<float, float, float, float, float> _ease;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		delay = config.delay;
		updateType = config.propertyUpdateType;
		easeType = config.easeType;
		_onComplete = config.onCompleteHandler;
		_properties = new List<GoTweenConfig.TweenProperty>(config.properties);
		_delayLeft = delay;
		_ease = GoTweenUtils.easeFunctionForType(easeType);
	}

	// The transform the tween moves; null once its object is destroyed.
	Transform TargetTransform
	{
		get
		{
			Component component = target as Component;
			if (component != null)
			{
				return component is Transform ? (Transform)component : component.transform;
			}
			GameObject gameObject = target as GameObject;
			return gameObject != null ? gameObject.transform : null;
		}
	}

	public override bool update(float deltaTime)
	{
		if (state != GoTweenState.Running)
		{
			return true;
		}
		Transform transform = TargetTransform;
		if (transform == null)
		{
			state = GoTweenState.Destroyed;
			return true;
		}
		if (_delayLeft > 0f)
		{
			_delayLeft -= deltaTime;
			if (_delayLeft > 0f)
			{
				return false;
			}
			deltaTime = -_delayLeft;
		}
		if (!_started)
		{
			// Start values are read when the tween begins moving, after its delay.
			_started = true;
			_startValues = new Vector3[_properties.Count];
			for (int i = 0; i < _properties.Count; i++)
			{
				_startValues[i] = Read(transform, _properties[i].kind);
			}
		}
		_elapsed += deltaTime;
		bool finished = _elapsed >= duration;
		float eased = finished ? 1f : _ease(_elapsed, 0f, 1f, duration);
		for (int i = 0; i < _properties.Count; i++)
		{
			Write(transform, _properties[i].kind, _startValues[i] + (_properties[i].end - _startValues[i]) * eased);
		}
		if (finished)
		{
			state = GoTweenState.Complete;
			if (_onComplete != null)
			{
				_onComplete(this);
			}
		}
		return finished;
	}

	static Vector3 Read(Transform transform, GoTweenConfig.Kind kind)
	{
		switch (kind)
		{
			case GoTweenConfig.Kind.Position: return transform.position;
			case GoTweenConfig.Kind.LocalPosition: return transform.localPosition;
			default: return transform.localScale;
		}
	}

	static void Write(Transform transform, GoTweenConfig.Kind kind, Vector3 value)
	{
		switch (kind)
		{
			case GoTweenConfig.Kind.Position: transform.position = value; break;
			case GoTweenConfig.Kind.LocalPosition: transform.localPosition = value; break;
			default: transform.localScale = value; break;
		}
	}
}

public class GoTweenConfig
{
	public enum Kind { Position, LocalPosition, Scale }

	public struct TweenProperty
	{
		public Kind kind;
		public Vector3 end;
	}

	internal List<TweenProperty> properties = new List<TweenProperty>();
	public float delay;
	public GoEaseType easeType = GoEaseType.Linear;
	public GoUpdateType propertyUpdateType = GoUpdateType.Update;
	public Action<AbstractGoTween> onCompleteHandler;

	/// <summary>
	/// In GoKit, position, localPosition and scale also take an isRelative flag that makes the end
	/// value an offset from the start. This stub has no such flag and always treats endValue as
	/// absolute.
	/// </summary>
	public GoTweenConfig position(Vector3 endValue)
	{
		return Add(Kind.Position, endValue);
	}

	public GoTweenConfig localPosition(Vector3 endValue)
	{
		return Add(Kind.LocalPosition, endValue);
	}

	public GoTweenConfig scale(Vector3 endValue)
	{
		return Add(Kind.Scale, endValue);
	}

	public void clearProperties()
	{
		properties.Clear();
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig setUpdateType(GoUpdateType updateType)
	{
		propertyUpdateType = updateType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	GoTweenConfig Add(Kind kind, Vector3 endValue)
	{
		properties.Add(new TweenProperty { kind = kind, end = endValue });
		return this;
	}
}

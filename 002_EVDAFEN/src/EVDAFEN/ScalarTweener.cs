/*
 * Eases one float from a start to an end value over a duration, using a GoTweenUtils ease
 * function, and exposes the result through Value while the caller runs Update each frame. The
 * timer starts at minus the delay, so Value holds the start value until the delay has passed. In
 * timescale-independent mode, a coroutine started through Timer measures real time per frame into
 * _lastSeenDeltaTime, which Update uses in place of Time.deltaTime.
 */
using System.Collections;
using Quaravel;

namespace EVDAFEN
{
	public class ScalarTweener
	{
		private System.Func<float, float, float, float, float> _easeFunction;
		private float _fromValue, _diffValue;
		private float _endTime;
		private float _timer;

		private float _lastRealTime;

		private bool _timescaleIndependent;
		private bool _timescaleIndependentUpdateIsRunning;
		private float _lastSeenDeltaTime;

		public enum TimescaleMode
		{
			Normal,
			TimescaleIndependent
		}

		public ScalarTweener(TimescaleMode pMode = TimescaleMode.Normal)
		{
			_timescaleIndependent = pMode == TimescaleMode.TimescaleIndependent;
		}
		
		public float Value { get; private set; }
		
		public bool IsRunning
		{
			get
			{
				return _timer < _endTime;
			}
		}
		
		public void Stop()
		{
			_timer = _endTime = 0;
		}
		
		public void Start(float pFrom, float pTo, float pTime, GoEaseType pEaseType = GoEaseType.Linear)
		{
			Start(pFrom, pTo, 0.0f, pTime, pEaseType);
		}
		
		public void Start(float pFrom, float pTo, float pDelay, float pTime, GoEaseType pEaseType = GoEaseType.Linear)
		{
			_easeFunction = GoTweenUtils.easeFunctionForType(pEaseType);
			_timer = -pDelay;
			_endTime = pTime;
			_fromValue = pFrom;
			_diffValue = (pTo - pFrom);
			_lastRealTime = UnityEngine.Time.realtimeSinceStartup;
			
			// With zero duration and no delay the tween is already finished, so Start(2, 5, 0)
			// sets Value to ease(1, 2, 3, 1), which is 5 for linear.
			if (_timer < _endTime)
				Value = _fromValue;
			else
				Value = _easeFunction(1, _fromValue, _diffValue, 1);
			
			// The flag stops a restart during a running tween from starting a second coroutine.
			if (_timescaleIndependent && !_timescaleIndependentUpdateIsRunning) {
				Timer.StartCoroutine(TimescaleIndependentUpdate());
			}
		}
		
		public void Update()
		{
			if (IsRunning)
			{
				if (_timescaleIndependent) {
					AdvanceTimer(_lastSeenDeltaTime);
				} else {
					AdvanceTimer(UnityEngine.Time.deltaTime);
				}
				if (_timer >= 0)
				{
					Value = _easeFunction(UnityEngine.Mathf.Clamp01(_timer / _endTime), _fromValue, _diffValue, 1);
				}
			}
		}
		
		private IEnumerator TimescaleIndependentUpdate()
		{
			_timescaleIndependentUpdateIsRunning = true;
			
			while(IsRunning) {
				_lastSeenDeltaTime = UnityEngine.Time.realtimeSinceStartup - _lastRealTime;
				_lastRealTime = UnityEngine.Time.realtimeSinceStartup;
				yield return null;
			}
			
			_timescaleIndependentUpdateIsRunning = false;
		}
		
		private void AdvanceTimer(float pTimeDelta)
		{
			_timer += pTimeDelta;
			
			if (_timer >= 0)
			{
				Value = _easeFunction(UnityEngine.Mathf.Clamp01(_timer / _endTime), _fromValue, _diffValue, 1);
			}
		}
	}
}

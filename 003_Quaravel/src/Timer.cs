/*
 * Routes timing and application-lifecycle hooks through a TimerSurrogate component fetched from
 * GameObjectManager on each access. The static Timer forwards its delegate properties to the
 * surrogate's fields and starts coroutines on it. The surrogate invokes those delegates from
 * Unity's pause and quit messages.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Quaravel
{
	internal static class Timer
	{
		private static TimerSurrogate GetSurrogate()
		{
			return GameObjectManager.Get<TimerSurrogate>();
		}

		/// <summary>
		/// The getter and setter both use the surrogate field, so += reads the delegate, combines
		/// it and writes it back.
		/// </summary>
		public static Action ApplicationPaused
		{
			get { return GetSurrogate().ApplicationPaused; }
			set { GetSurrogate().ApplicationPaused = value; }
		}

		public static Action ApplicationUnpaused
		{
			get { return GetSurrogate().ApplicationUnpaused; }
			set { GetSurrogate().ApplicationUnpaused = value; }
		}

		public static Action ApplicationQuit
		{
			get { return GetSurrogate().ApplicationQuit; }
			set { GetSurrogate().ApplicationQuit = value; }
		}

		public static Async Delay(float pDelaySeconds, Action pAction)
		{
			Async async = new Async();
			// With a null action no coroutine starts, and this method never completes the returned
			// Async.
			if (pAction != null)
			{
				GetSurrogate().StartCoroutine(DelayCoroutine(pAction, async, pDelaySeconds));
			}
			return async;
		}

		private static IEnumerator DelayCoroutine(Action pAction, Async pAsync, float pDelay)
		{
			// Completion is signalled only after the action has run.
			yield return new WaitForSeconds(pDelay);
			pAction();
			pAsync.Complete();
		}

		public static Async<T> WaitFor<T>(T pOperation) where T : class
		{
			Async<T> async = new Async<T>();
			GetSurrogate().StartCoroutine(WaitForCoroutine(pOperation, async));
			return async;
		}

		/// <summary>
		/// Unity resumes after pOperation finishes when it is a YieldInstruction, AsyncOperation or
		/// coroutine; any other object only delays one frame.
		/// </summary>
		private static IEnumerator WaitForCoroutine<T>(T pOperation, Async<T> pAsync)
		{
			yield return pOperation;
			pAsync.Complete(pOperation);
		}

		public static void StartCoroutine(IEnumerator pCoroutine)
		{
			GetSurrogate().StartCoroutine(pCoroutine);
		}
	}

	internal class TimerSurrogate : MonoBehaviour
	{
		public Action ApplicationPaused;
		public Action ApplicationUnpaused;
		public Action ApplicationQuit;

		internal void OnApplicationQuit()
		{
			if (ApplicationQuit != null)
			{
				ApplicationQuit();
			}
		}

		internal void OnApplicationPause(bool pOnPause)
		{
			// Unity passes true when the app pauses and false when it resumes, which selects the
			// delegate to invoke.
			if (pOnPause)
			{
				if (ApplicationPaused != null)
				{
					ApplicationPaused();
				}
			}
			else
			{
				if (ApplicationUnpaused != null)
				{
					ApplicationUnpaused();
				}
			}
		}
	}
}

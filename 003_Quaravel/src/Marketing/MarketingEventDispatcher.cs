/*
 * Routes marketing events to callbacks keyed by event type. Subscribe combines delegates for a
 * type, Unsubscribe removes one, and Dispatch calls the combined delegate synchronously in
 * subscription order.
 */
using System;
using System.Collections.Generic;

namespace Quaravel.Marketing
{
	class MarketingEventDispatcher
	{
		private Dictionary<MarketingEventType, Action<MarketingEventType, System.EventArgs>> _events = new Dictionary<MarketingEventType, Action<MarketingEventType, System.EventArgs>>();

		public MarketingEventDispatcher() { }

		public void Subscribe(MarketingEventType pType, Action<MarketingEventType, System.EventArgs> pEventCallback)
		{
			if (_events.ContainsKey(pType))
			{
				_events[pType] += pEventCallback;
			}
			else
			{
				_events.Add(pType, pEventCallback);
			}
		}

		/// <summary>
		/// Returns true whenever the type has an entry, even if this callback was never subscribed.
		/// Removing the last callback leaves a null entry.
		/// </summary>
		public bool Unsubscribe(MarketingEventType pType, Action<MarketingEventType, System.EventArgs> pEventCallback)
		{
			if (_events.ContainsKey(pType))
			{
				_events[pType] -= pEventCallback;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false when the type has no entry or only a null delegate left after
		/// unsubscribing.
		/// </summary>
		public bool Dispatch(MarketingEventType pType, System.EventArgs pArgs)
		{
			if (_events.ContainsKey(pType))
			{
				var evtCallback = _events[pType];
				if (evtCallback != null)
				{
					evtCallback(pType, pArgs);
					return true;
				}
			}
			return false;
		}
	}
}

/*
 * Forwards metric events to the Flurry adapter, queuing any call made before initialization
 * finishes. Initialize touches FlurryAdapter.Instance, then asks qualeVex.Instance.Delay to run a
 * callback that sets _isInitialized and replays the queue. Until that callback runs, LogEvent and
 * BeginTimedEvent wrap themselves in a lambda and append it to _deferredCalls. On replay each
 * lambda re-enters the same method, which now passes straight through to the adapter. Queued calls
 * replay in the order they were made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN
{
    public class FlurryMetricsManager : MetricsManager
    {
        private bool _isInitialized;
        private List<Action> _deferredCalls = new List<Action>();

        public override bool SupportsTimedEvents
        {
            get { return true; }
        }

        public override bool SupportsEventParameters
        {
            get { return true; }
        }

        /// <summary>
        /// Runs every queued call in insertion order, then empties the list so that none runs
        /// twice.
        /// </summary>
        private void DispatchDeferredCalls()
        {
            foreach(var call in _deferredCalls)
            {
                Debug.Log("Dispatching deferred metrics call");
                call();
            }
            _deferredCalls.Clear();
        }

        public override void Initialize()
        {
            FlurryAdapter.Instance.Equals(null); // Trigger Flurry init

            // Don't change Delay back to a lower number or the profiles won't get included in your reports (at least not if you're on a device)
            qualeVex.Instance.Delay(1, () =>
            {
                // The flag must be set before the replay. Each replayed call re-enters its method,
                // and if it still saw false it would add to _deferredCalls while the foreach walks
                // that list, which throws InvalidOperationException.
                _isInitialized = true;
                DispatchDeferredCalls();
            });
        }

        public override void LogEvent(string pLogEvent)
        {
            if(!_isInitialized)
            {
                _deferredCalls.Add(() => LogEvent(pLogEvent));
                return;
            }
            FlurryAdapter.Instance.LogEvent(pLogEvent);
        }

        public override void LogEvent(string pLogEvent, Dictionary<string, string> pParameters)
        {
            if(!_isInitialized)
            {
                _deferredCalls.Add(() => LogEvent(pLogEvent, pParameters));
                return;
            }
            // More than ten entries only logs an error, and the event is still sent with all its
            // parameters.
            if(pParameters.Count > 10)
                Debug.LogError("More than 10 parameters sent with a metric event - unsupported by Flurry!");

            FlurryAdapter.Instance.LogEvent(pLogEvent, pParameters);
        }

        public override void BeginTimedEvent(string pLogEvent, Dictionary<string, string> pParameters)
        {
            if(!_isInitialized)
            {
                _deferredCalls.Add(() => BeginTimedEvent(pLogEvent, pParameters));
                return;
            }
            if(pParameters.Count > 10)
                Debug.LogError("More than 10 parameters sent with a metric event - unsupported by Flurry!");

            FlurryAdapter.Instance.LogEvent(pLogEvent, pParameters, true);
        }

        public override void BeginTimedEvent(string pLogEvent)
        {
            if(!_isInitialized)
            {
                Debug.LogWarning("Tried to call BeginTimedEvent before initializing Flurry - deferring call");
                _deferredCalls.Add(() => BeginTimedEvent(pLogEvent));
                return;
            }

            FlurryAdapter.Instance.LogEvent(pLogEvent, true);
        }

        public override void EndTimedEvent(string pLogEvent)
        {
            FlurryAdapter.Instance.EndTimedEvent(pLogEvent);
        }
    }
}

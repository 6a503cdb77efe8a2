/*
 * Defines the analytics contract that the marketing event classes send through. Subclasses must
 * implement the game event and engagement methods. The internal Quaravel-level hooks default to
 * doing nothing, and RequestQuaravelEngagement by default logs an error and returns a precompleted
 * result holding null.
 */
using System.Collections.Generic;
using UnityEngine;
using Quaravel;
using Quaravel.DeltaDNA;

namespace Quaravel
{
    public abstract class Analytics
    {
        public abstract void SendGameEvent(string pKey);
        public abstract void SendGameEvent(string pKey, Dictionary<string, object> pArgs);
        public abstract Async<Dictionary<string, object>> RequestGameEngagement(string pEngagementPoint);
        public abstract Async<Dictionary<string, object>> RequestGameEngagement(string pEngagementPoint, Dictionary<string, object> pParameters);

        internal virtual void Clear() { }
        internal virtual void SendQuaravelEvent(string pKey, bool pAddGameEvent) { }
        internal virtual void SendQuaravelEvent(string pKey, Dictionary<string, object> pArgs, bool pAddGameEvent) { }

        internal virtual Async<Dictionary<string, object>> RequestQuaravelEngagement(string pEngagementPoint, Dictionary<string, object> pParameters)
        {
            Debug.LogError("Request Quaravel Engagement is not implemented!");
            return Async<Dictionary<string, object>>.MakePrecompleted(null);
        }
    }
}

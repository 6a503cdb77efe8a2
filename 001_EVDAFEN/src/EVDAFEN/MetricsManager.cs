using System.Collections.Generic;

namespace EVDAFEN
{
    /// <summary>
    /// Adapter class for singular interface above metrics providers
    /// </summary>
    public abstract class MetricsManager : IMetricsService
    {
        private static MetricsManager _instance = null;
        public static MetricsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // First access creates a FlurryMetricsManager. _instance is private and set
                    // only here, so it is never swapped.
                    _instance = new FlurryMetricsManager();
                }
                return _instance;
            }

        }

        protected MetricsManager()
        { }

        public abstract void Initialize();
        
        /// <summary>
        /// True if the metrics provider supports timed events
        /// </summary>
        public abstract bool SupportsTimedEvents
        { get; }

        /// <summary>
        /// True if the metrics provider supports sending custom key/value pairs as parameters with an event
        /// </summary>
        public abstract bool SupportsEventParameters
        { get; }

        /// <summary>
        /// Log an arbitrary event, identified by ID string
        /// </summary>
        public abstract void LogEvent(string pLogEvent);

        /// <summary>
        /// Log an arbitrary event, identified by ID string
        /// with custom key/value pairs as parameters
        /// </summary>
        public abstract void LogEvent(string pLogEvent, Dictionary<string, string> pParameters);

        /// <summary>
        /// Log the start of an arbitrary timed event, identified by ID string
        /// with custom key/value pairs as parameters
        /// </summary>
        public abstract void BeginTimedEvent(string pLogEvent, Dictionary<string, string> pParameters);


        /// <summary>
        /// Log the start of an arbitrary timed event, identified by ID string
        /// </summary>
        public abstract void BeginTimedEvent(string pLogEvent);

        /// <summary>
        /// End an event timer
        /// </summary>
        public abstract void EndTimedEvent(string pLogEvent);
    }
}

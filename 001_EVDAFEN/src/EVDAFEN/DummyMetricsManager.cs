using System.Collections.Generic;

namespace EVDAFEN
{
    /// <summary>
    /// Accepts every metrics call and discards it, so game code can log events without checking the
    /// platform.
    /// </summary>
    public class DummyMetricsManager : MetricsManager
    {
        /// <summary>
        /// Timed events and parameters are reported as supported even though nothing is recorded,
        /// so callers take the same code paths they would with a real backend.
        /// </summary>
        public override bool SupportsTimedEvents
        {
            get { return true; }
        }

        public override bool SupportsEventParameters
        {
            get { return true; }
        }

        public override void Initialize()
        {
            // Initialize the necessary services and so on
        }

        public override void LogEvent(string pLogEvent)
        {
            // Log an event

            // It's safe to call this with unsupported platforms - it will just be ignored.
        }

        public override void LogEvent(string pLogEvent, Dictionary<string, string> pParameters)
        {
            // Log an event with parameters

            // It's safe to call this with unsupported platforms - it will just be ignored.
        }

        public override void BeginTimedEvent(string pLogEvent, Dictionary<string, string> pParameters)
        {
            // Start a timed event with parameters

            // It's safe to call this with unsupported platforms - it will just be ignored.
        }

        public override void BeginTimedEvent(string pLogEvent)
        {
            // Log a timed event

            // It's safe to call this with unsupported platforms - it will just be ignored.
        }

        public override void EndTimedEvent(string pLogEvent)
        {
            // End a timed event

            // It's safe to call this with unsupported platforms - it will just be ignored.
        }
    }
}

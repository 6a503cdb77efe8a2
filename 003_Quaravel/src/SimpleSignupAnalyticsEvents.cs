/*
 * Reports each simple-signup upgrade attempt as a pgsSimpleSignupUpgrade analytics event. The
 * constructor subscribes to SimpleSignupUpgradeAttempt on the marketing dispatcher. The handler
 * casts the arguments and passes them on, and Clear removes that subscription.
 */
using System;
using System.Collections.Generic;

namespace Quaravel
{
	namespace Marketing
	{
		internal class SimpleSignupAnalyticsEvents
		{
            /// <summary>
            /// Declared without an access modifier, so it is private like the other field.
            /// </summary>
            MarketingEventDispatcher _marketingEventDispatcher;
            private Analytics _analytics;

            public SimpleSignupAnalyticsEvents(MarketingEventDispatcher pMarketingEventDispatcher, Analytics pAnalytics)
            {
                _marketingEventDispatcher = pMarketingEventDispatcher;
                _analytics = pAnalytics;

                //Listen for marketing events
                _marketingEventDispatcher.Subscribe(MarketingEventType.SimpleSignupUpgradeAttempt, OnMarketingEvent);
            }

            internal void Clear()
            {
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.SimpleSignupUpgradeAttempt, OnMarketingEvent);
            }

            //MarketingEvent handler
            private void OnMarketingEvent(MarketingEventType pType, EventArgs pArgs)
            {
                switch (pType)
                {
                    case MarketingEventType.SimpleSignupUpgradeAttempt:
                        SendSimpleSignupUpgradeAttempt(pArgs as SimpleSignupUpgradeEventArgs);
                        break;
                }
            }

            /// <summary>
            /// Sends SimpleSignupUpgrade event
            /// </summary>
	        private void SendSimpleSignupUpgradeAttempt(SimpleSignupUpgradeEventArgs pUpgradeEventArgs)
	        {
	            Dictionary<string, object> paramsDictionary = new Dictionary<string, object>();
	            // The upgrade result is sent as its ToString text under
	            // pgsSimpleSignupUpgradeResult, which is the event's only parameter.
	            paramsDictionary.Add("pgsSimpleSignupUpgradeResult", pUpgradeEventArgs.UpgradeResult.ToString());
	            _analytics.SendGameEvent("pgsSimpleSignupUpgrade", paramsDictionary);
	        }
		}
	}
}

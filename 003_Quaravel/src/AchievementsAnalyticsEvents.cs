/*
 * Turns achievement-awarded notifications from the marketing dispatcher into analytics game
 * events. The constructor subscribes OnMarketingEvent to that single event type. The handler casts
 * the arguments and passes them to SendPGSAchievementAwardedEvent, which wraps the achievement ID
 * in a parameter dictionary and sends it as pgsAchievementAwarded. Clear detaches the handler from
 * the dispatcher and is the counterpart of the constructor's subscription.
 */
using System;
using System.Collections.Generic;
using Quaravel.Marketing;

namespace Quaravel
{
    namespace Marketing
	{
        internal class AchievementsAnalyticsEvents
        {
            private MarketingEventDispatcher _marketingEventDispatcher;
            private Analytics _analytics;

            public AchievementsAnalyticsEvents(MarketingEventDispatcher pMarketingEventDispatcher, Analytics pAnalytics)
            {
                _marketingEventDispatcher = pMarketingEventDispatcher;
                _analytics = pAnalytics;

                //Listen for marketing events
                _marketingEventDispatcher.Subscribe(MarketingEventType.AchievementAwarded, OnMarketingEvent);
            }

            internal void Clear()
            {
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.AchievementAwarded, OnMarketingEvent);
            }

            //MarketingEvent handler
            private void OnMarketingEvent(MarketingEventType pType, EventArgs pArgs)
            {
                switch (pType)
                {
                    case MarketingEventType.AchievementAwarded:
                        SendPGSAchievementAwardedEvent(pArgs as AchievementAwardedEventArgs);
                        break;
                }
            }

            private void SendPGSAchievementAwardedEvent(AchievementAwardedEventArgs pAchievementAwardedArgs)
            {
                Dictionary<string,object> achievementParamsDictionary = new Dictionary<string,object>();
                // The event carries a single parameter, keyed pgsAchievementID, taken from the
                // awarded achievement.
                achievementParamsDictionary.Add("pgsAchievementID", pAchievementAwardedArgs.AchievementID);

                _analytics.SendGameEvent("pgsAchievementAwarded", achievementParamsDictionary);
            }
        }
    }
}

/*
 * Forwards adapter calls on Android to the FlurryAndroid bridge, passing arguments through
 * unchanged. Session start and end, events, timed-event ends, errors, page views, age and logging
 * are forwarded. The offer, cookie, banner, catalog, session-length and no-ads calls have empty
 * bodies, and GetScreenDensity returns 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN
{
    /// <summary>
    /// Flurry adapter for Android.
    /// </summary>
    public class FlurryAdapterAndroid : FlurryAdapter
    {
        /// <summary>
        /// The base constructor runs first, so constructing this object already registers the
        /// lifecycle handlers. If FlurryApiKey exists, it also starts a native session through the
        /// OnStartSession override below.
        /// </summary>
        public FlurryAdapterAndroid()
        { }
        
        public override void AcceptOffer(long pOfferId)
        { }

        public override void AddUserCookie(string pKey, string pValue)
        { }

        public override void ClearUserCookies()
        { }

        public override void DestroyBanner()
        { }

        public override void EndTimedEvent(string pEventName)
        {
            FlurryAndroid.endTimedEvent(pEventName);
        }

        public override float GetScreenDensity()
        {
            return 0;
        }

        public override void LaunchCatalogOnBannerClicked(bool pShouldLaunch)
        { }

        /// <summary>
        /// Logs an untimed event by passing false for the timed flag.
        /// </summary>
        public override void LogEvent(string pLogEvent)
        {
            FlurryAndroid.logEvent(pLogEvent, false);
        }

        /// <summary>
        /// The parameters are forwarded as given, and the event is logged as untimed.
        /// </summary>
        public override void LogEvent(string pLogEvent, Dictionary<string, string> pParameters)
        {
            FlurryAndroid.logEvent(pLogEvent, pParameters, false);
        }

        /// <summary>
        /// The caller's timed flag is passed straight through. EndTimedEvent closes an event by
        /// name alone.
        /// </summary>
        public override void LogEvent(string pLogEvent, bool pIsTimed)
        {
            FlurryAndroid.logEvent(pLogEvent, pIsTimed);
        }

        public override void LogEvent(string pLogEvent, Dictionary<string, string> pParameters, bool pIsTimed)
        {
            FlurryAndroid.logEvent(pLogEvent, pParameters, pIsTimed);
        }

        public override void OnEndSession()
        {
            FlurryAndroid.onEndSession();
        }

        public override void OnError(string pErrorId, string pMessage, string pErrorClass)
        {
            FlurryAndroid.onError(pErrorId, pMessage, pErrorClass);
        }

        public override void OnPageView()
        {
            FlurryAndroid.onPageView();
        }

        /// <summary>
        /// Calls the base first so the key is stored for the parameterless OnStartSession, then
        /// starts the native session with both extra flags set to false.
        /// </summary>
        public override void OnStartSession(string pApiKey)
        {
            base.OnStartSession(pApiKey);
            FlurryAndroid.onStartSession(pApiKey, false, false);
        }

        public override void OpenCatalog(string pHookName)
        { }

        public override void RemoveOffer(long pOfferId)
        { }

        /// <summary>
        /// The age is passed through without any range check.
        /// </summary>
        public override void SetAge(int pAge)
        { FlurryAndroid.setAge(pAge); }

        public override void SetContinueSessionMillis(int pMilliseconds)
        { }

        public override void SetDefaultNoAdsMessage(string pMessage)
        { }

        public override void SetLogEnabled(bool pEnabled)
        {
            FlurryAndroid.setLogEnabled(pEnabled);
        }

        public override void ShowBanner(string pHookName, int pLeftMargin, int pTopMargin)
        { }
    }
}

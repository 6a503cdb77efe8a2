/*
 * Implements every adapter member with an empty body, so calls do no provider work, and
 * GetScreenDensity returns 0. OnStartSession(string) is overridden without calling the base, so no
 * API key is stored and the parameterless OnStartSession always returns early. The base
 * constructor still subscribes to lifecycle events and reads the FlurryApiKey build variable, and
 * it logs an error when that variable is missing.
 */
using System.Collections.Generic;

namespace EVDAFEN
{
    public class FlurryAdapterDummy : FlurryAdapter
    {
        public FlurryAdapterDummy()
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
        { }

        /// <summary>
        /// Returns 0, the same value the Android adapter returns.
        /// </summary>
        public override float GetScreenDensity()
        {
            return 0;
        }

        public override void LaunchCatalogOnBannerClicked(bool pShouldLaunch)
        { }

        public override void LogEvent(string pLogEvent)
        { }

        public override void LogEvent(string pLogEvent, Dictionary<string, string> pParameters)
        { }

        public override void LogEvent(string pLogEvent, bool pIsTimed)
        { }

        public override void LogEvent(string pLogEvent, Dictionary<string, string> pParameters, bool pIsTimed)
        { }

        public override void OnEndSession()
        { }

        public override void OnError(string pErrorId, string pMessage, string pErrorClass)
        { }

        public override void OnPageView()
        { }

        /// <summary>
        /// Each lifecycle resume still reaches this override and does nothing.
        /// </summary>
        public override void OnStartSession(string pApiKey)
        { }

        public override void OpenCatalog(string pHookName)
        { }

        public override void RemoveOffer(long pOfferId)
        { }

        public override void SetAge(int pAge)
        { }

        public override void SetContinueSessionMillis(int pMilliseconds)
        { }

        public override void SetDefaultNoAdsMessage(string pMessage)
        { }

        public override void SetLogEnabled(bool pEnabled)
        { }

        public override void ShowBanner(string pHookName, int pLeftMargin, int pTopMargin)
        { }
    }
}
